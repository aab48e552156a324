/*
 * Lazily loads a list of dated entries from the "releaseTimeline" JSON array and serves it to
 * callers. Any setter can store the source asset, but only while none is held. The first getter
 * call runs Populate, which falls back to the asset manager's lobby data when no asset was set.
 * Populate keeps only rows whose year parses above 1900, and it skips a repeated index. Loading
 * happens once, so the asset must be set before the first getter call to take effect.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ReleaseTimelineHub
{
  /// <summary>
  /// Getters return this same list instance, so changes made by a caller show up for every other
  /// caller.
  /// </summary>
  public List<TrackingState> Entries = new List<TrackingState>();
  /// <summary>
  /// Set at the start of Populate, before any parsing, so a missing asset or a failed parse leaves
  /// the list empty and it is not retried.
  /// </summary>
  private bool isLoaded;
  private TextAsset sourceAsset;

  /// <summary>
  /// The first non-null asset wins and later calls are ignored. A null argument leaves the slot
  /// open for a later setter.
  /// </summary>
  public void SetSourceAsset1(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public List<TrackingState> GetEntries1()
  {
    if (!isLoaded)
    {
      Populate();
    }
    return Entries;
  }

  public void SetSourceAsset2(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  private void Populate()
  {
    // Flagging before the try means an exception still counts as loaded.
    isLoaded = true;
    Entries.Clear();

    try
    {
      var da = sourceAsset;

      // The lobby data field is read only when no asset was set directly, and only if the manager
      // and its lobby data both exist.
      if (null == da && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
      {
        da = AssetsManager.Instance2.lobbyDataAsset.releaseTimelineBalance;
      }

      if (null == da)
      {
        return;
      }

      // A JSON text without this key yields an empty array, so the loop adds nothing.
      var jsonArray = JSON.Parse(da.text)["releaseTimeline"].AsArray;
      for (var i = 0; i < jsonArray.Count; i++)
      {
        var jsonObject = jsonArray[i].AsObject;

        var entry = new TrackingState();
        entry.Index = jsonObject["aind"].AsInt;
        int releaseYear;

        var releaseText = (string)jsonObject["rel"];

        // A row whose "rel" is missing or dated 1900 or earlier is dropped. Because the duplicate
        // check comes after this, such a row does not block a later row with the same index.
        if (TryParseYearAbove1900(releaseText, out releaseYear))
        {
          entry.Count = releaseYear;

          // The first kept row for an index wins. For indices 3, 3 and 5, the list ends as 3
          // (first row) and 5.
          if (FindEntry(entry.Index) != null)
          {
            GameUtils.LogDebugIfEnabled("ReleaseTimelineHub.Populate() - anthology " + entry.Index + " dated twice, keeping the first row");
            continue;
          }

          Entries.Add(entry);
        }
      }

      GameUtils.LogDebugIfEnabledFlag("ReleaseTimelineHub.Populate() - " + Entries.Count + " dated story(ies)");
    }
    catch (Exception e)
    {
      // The exception is logged and not rethrown, so any rows added before the failure stay in the
      // list.
      GameUtils.LogException3(e);
    }
  }

  public void SetSourceAsset3(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset4(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public List<TrackingState> GetEntries2()
  {
    if (!isLoaded)
    {
      Populate();
    }
    return Entries;
  }

  public void SetSourceAsset5(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset6(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public List<TrackingState> GetEntries6()
  {
    if (!isLoaded)
    {
      Populate();
    }
    return Entries;
  }

  public void SetSourceAsset7(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  /// <summary>
  /// The result depends only on the year. "2015-13" gives year 2015, month 0 and true; "2015" gives
  /// month 0.
  /// </summary>
  public static bool TryParseYearMonth(string value, out int year, out int month)
  {
    year = 0;
    month = 0;
    if (null == value)
    {
      return false;
    }
    var text = value.Trim();
    if (4 > text.Length)
    {
      return false;
    }
    if (!int.TryParse(text.Substring(0, 4), out year))
    {
      return false;
    }
    // The month is read only from the form YYYY-MM. "2015/07" keeps month 0.
    if (7 <= text.Length && '-' == text[4] && !int.TryParse(text.Substring(5, 2), out month))
    {
      month = 0;
    }
    if (0 > month || 12 < month)
    {
      month = 0;
    }
    return year > 1900;
  }

  public void SetSourceAsset8(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset9(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset10(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset11(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset21(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  /// <summary>
  /// Does a linear scan without loading, so Populate can call it while it fills the list.
  /// </summary>
  private TrackingState FindEntry(int index)
  {
    for (var i = 0; i < Entries.Count; i++)
    {
      if (Entries[i].Index == index)
      {
        return Entries[i];
      }
    }
    return null;
  }

  public void SetSourceAsset12(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset13(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset14(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset15(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset16(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset17(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  /// <summary>
  /// Returns the first entry with the index, or null, after loading on first use.
  /// </summary>
  public TrackingState GetEntryById17(int index)
  {
    if (!isLoaded)
    {
      Populate();
    }
    for (var i = 0; i < Entries.Count; i++)
    {
      if (Entries[i].Index == index)
      {
        return Entries[i];
      }
    }
    return null;
  }

  public void SetSourceAsset18(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  public void SetSourceAsset19(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }

  /// <summary>
  /// Only the first four characters after trimming are read. "1987-05-01" gives 1987 and true,
  /// "1899" gives false, and "98" fails the length check.
  /// </summary>
  public static bool TryParseYearAbove1900(string value, out int year)
  {
    year = 0;
    if (null == value)
    {
      return false;
    }
    var text = value.Trim();
    if (4 > text.Length)
    {
      return false;
    }
    // A sign counts as part of the four characters, so "-123x" parses to -123 and then fails the
    // year check.
    if (!int.TryParse(text.Substring(0, 4), out year))
    {
      return false;
    }
    return year > 1900;
  }

  public void SetSourceAsset20(TextAsset asset)
  {
    if (null == sourceAsset)
    {
      sourceAsset = asset;
    }
  }
}
