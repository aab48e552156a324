/*
 * Serves as an editor-created Unity asset that describes one story: how many chapters exist and
 * how many are released, which prequels it links to, and, for each chapter, its avatar packs,
 * avatar extension packs and ink script revisions. Lock checks compare a chapter index with both
 * availableChaptersCount and totalChaptersCount, while range checks compare it with
 * totalChaptersCount alone. Pack checks scan the chapter's own entry in chapterAssetPacks.
 * Revision getters read the last entry of a chapter's inkRevisions and, on any exception, log it
 * and return a fixed number that differs per method. Nothing here writes state, so the methods can
 * be called in any order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute adds a menu item in the Unity editor that creates instances of this asset; Unity
/// serializes the public fields below and shows them in the inspector.
/// </summary>
[CreateAssetMenu(fileName = "assetStoryXHeader", menuName = "ROMANCE/Create assetStoryXHeader", order = 1)]
public class AssetStoryHeader : ScriptableObject
{
  public int index;
  public int prequelIndex;
  public List<int> prequelsIndices;
  public int totalChaptersCount;
  /// <summary>
  /// The lock checks treat chapters from this index upward as locked, but only while this value
  /// differs from totalChaptersCount; setting the two equal unlocks every index.
  /// </summary>
  public int availableChaptersCount;
  public bool doNotShowStats;
  /// <summary>
  /// Indexed by chapter index, since the pack and revision methods read
  /// chapterAssetPacks[chapterIndex]; an entry is expected for every chapter index passed in.
  /// </summary>
  public List<StoryChapterAssetPacksDesc> chapterAssetPacks;
  public int minRevision;
  /// <summary>
  /// Starts at -1 until it is set in the asset.
  /// </summary>
  public int assetsIndex = -1;
  public bool syncWithPrequel = true;
  public string customEpisodeAndSeasonInfoStringId = "";

  /// <summary>
  /// A chapter is locked when chapterIndex is at or past the released count and not all chapters
  /// are released. With total 10 and available 6, chapter 6 gives true and chapter 5 gives false.
  /// With available 10, every index, even 12, gives false. Negative indices always give false.
  /// </summary>
  public bool IsChapterUnavailable(int chapterIndex)
  {
    if (chapterIndex >= availableChaptersCount && availableChaptersCount != totalChaptersCount)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Does a linear scan of the chapter's avatarExtensionPacks, so an empty list gives false.
  /// chapterIndex is not range-checked here, so an out-of-range index makes the List indexer throw
  /// ArgumentOutOfRangeException to the caller.
  /// </summary>
  public bool ChapterContainsExtensionPack(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Takes the last element of the chapter's inkRevisions, so the list order decides which revision
  /// counts as newest; the revision values are never compared.
  /// </summary>
  public int GetLatestInkRevision(int chapterIndex)
  {
    try
    {
      // On an empty list the index is Count - 1 = -1, which throws; that case, an out-of-range
      // chapter and a null list all land in the catch below.
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      // Any exception is logged and turned into this fixed value, so callers get a number instead
      // of an exception.
      return 100;
    }
  }

  /// <summary>
  /// Reads the same last entry as GetLatestInkRevision; only the logging call and the fallback
  /// value 115 differ.
  /// </summary>
  public int GetCurrentInkRevision(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return 115;
    }
  }

  public int GetFinalInkRevision(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      return 40;
    }
  }

  public int GetTailInkRevision(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      return -37;
    }
  }

  /// <summary>
  /// A chapter is in range when chapterIndex &lt;= totalChaptersCount - 1, that is, below the
  /// total. With total 5, index 4 gives true and 5 gives false; with total 0, even index 0 gives
  /// false. Negative indices count as in range.
  /// </summary>
  public bool IsChapterNotBeyondTotal(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return false;
    }
    return true;
  }

  public bool IsChapterNotBeyondTotalStrict(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Gives the negation of IsChapterNotBeyondTotal, returning true once chapterIndex reaches
  /// totalChaptersCount. Unlike the lock checks, it ignores availableChaptersCount.
  /// </summary>
  public bool IsChapterOverTotal(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Gives the inverse of ChapterHasAvatarPackExact: true when the pack number is missing from the
  /// chapter's avatarPacks, including when that list is empty.
  /// </summary>
  public bool ChapterLacksAvatarPack(int chapterIndex, int avatarPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarPacks[i] == avatarPack)
      {
        return false;
      }
    }
    return true;
  }

  public bool ChapterHasAvatarPackExact(int chapterIndex, int avatarPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarPacks[i] == avatarPack)
      {
        return true;
      }
    }
    return false;
  }

  public bool IsChapterBeyondTotalInclusive(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return true;
    }
    return false;
  }

  public bool ChapterLacksExtensionPackExact(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Gives the inverse of IsChapterUnavailable, using the same condition with the results swapped,
  /// so it returns true for every index once all chapters are released.
  /// </summary>
  public bool IsChapterUnlocked(int chapterIndex)
  {
    if (chapterIndex >= availableChaptersCount && availableChaptersCount != totalChaptersCount)
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Its fallback is 115 through LogExceptionWithPrefix, the same as GetCurrentInkRevision.
  /// </summary>
  public int GetLastRecordedRevision(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return 115;
    }
  }

  public bool IsChapterUnlockedAlt(int chapterIndex)
  {
    if (chapterIndex >= availableChaptersCount && availableChaptersCount != totalChaptersCount)
    {
      return false;
    }
    return true;
  }

  public int GetRecentRevision(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return -5;
    }
  }

  public bool ChapterHasAvatarPackScan(int chapterIndex, int avatarPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarPacks[i] == avatarPack)
      {
        return true;
      }
    }
    return false;
  }

  public bool IsChapterOverTotalStrict(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return true;
    }
    return false;
  }

  public bool ChapterLacksAvatarPackScan(int chapterIndex, int avatarPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarPacks[i] == avatarPack)
      {
        return false;
      }
    }
    return true;
  }

  public int GetLastInkRevisionFallback(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      return -10;
    }
  }

  /// <summary>
  /// Searches every chapter in list order and each chapter's inkRevisions in order, returning the
  /// first element whose revision matches. If the same number appears in two chapters, the earlier
  /// chapter's entry wins.
  /// </summary>
  public StoryInkRevision2 FindInkRevisionFirstPassAll(int revision)
  {
    for (int i = 0; i < chapterAssetPacks.Count; i++)
    {
      // There is no try/catch here, so a null inkRevisions list or a null element passes its
      // exception to the caller.
      for (int j = 0; j < chapterAssetPacks[i].inkRevisions.Count; j++)
      {
        if (chapterAssetPacks[i].inkRevisions[j].revision == revision)
        {
          return chapterAssetPacks[i].inkRevisions[j];
        }
      }
    }
    // Null means no chapter lists the revision, so callers must check the result before using it.
    return null;
  }

  public bool IsChapterLockedTrue(int chapterIndex)
  {
    if (chapterIndex >= availableChaptersCount && availableChaptersCount != totalChaptersCount)
    {
      return true;
    }
    return false;
  }

  public bool IsChapterNotBeyondTotalB(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return false;
    }
    return true;
  }

  public bool IsChapterNotBeyondTotalC(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Returns true when extensionPack is absent from the chapter's avatarExtensionPacks, and always
  /// true for an empty list.
  /// </summary>
  public bool ChapterLacksExtensionPackLoose(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return false;
      }
    }
    return true;
  }

  public int GetRecentRevisionFallback(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      return -30;
    }
  }

  public bool IsChapterOverTotalLoose(int chapterIndex)
  {
    if (chapterIndex > totalChaptersCount - 1)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Runs the same search as FindInkRevisionFirstPassAll, with the same first-match order and the
  /// same null result.
  /// </summary>
  public StoryInkRevision2 FindInkRevisionPlain(int revision)
  {
    for (int i = 0; i < chapterAssetPacks.Count; i++)
    {
      for (int j = 0; j < chapterAssetPacks[i].inkRevisions.Count; j++)
      {
        if (chapterAssetPacks[i].inkRevisions[j].revision == revision)
        {
          return chapterAssetPacks[i].inkRevisions[j];
        }
      }
    }
    return null;
  }

  public int GetLatestRevisionFallbackB(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return -16;
    }
  }

  public bool ChapterHasAvatarPackPlain(int chapterIndex, int avatarPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarPacks[i] == avatarPack)
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Falls back to -64 after LogExceptionWithPrefix; on success it returns the same last entry as
  /// every other revision getter.
  /// </summary>
  public int GetLatestRevisionFallbackC(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return -64;
    }
  }

  public bool ChapterLacksExtensionPackAlt(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return false;
      }
    }
    return true;
  }

  public int GetLatestRevisionFallbackD(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return -73;
    }
  }

  /// <summary>
  /// Uses the same scan and null result as FindInkRevisionPlain.
  /// </summary>
  public StoryInkRevision2 FindInkRevisionFirstBoth(int revision)
  {
    for (int i = 0; i < chapterAssetPacks.Count; i++)
    {
      for (int j = 0; j < chapterAssetPacks[i].inkRevisions.Count; j++)
      {
        if (chapterAssetPacks[i].inkRevisions[j].revision == revision)
        {
          return chapterAssetPacks[i].inkRevisions[j];
        }
      }
    }
    return null;
  }

  public int GetLatestRevisionFallbackE(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogException3(ex);
      return -27;
    }
  }

  /// <summary>
  /// Returns true exactly when IsChapterUnlocked is false: with 3 of 8 chapters available, indices
  /// 3 through 7 and beyond count as locked.
  /// </summary>
  public bool IsChapterLockedRange(int chapterIndex)
  {
    if (chapterIndex >= availableChaptersCount && availableChaptersCount != totalChaptersCount)
    {
      return true;
    }
    return false;
  }

  public bool ChapterLacksExtensionPackPlain(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Returns 71 on failure; the value comes straight from the catch and has no link to the
  /// chapter's stored revisions.
  /// </summary>
  public int GetLatestRevisionFallbackF(int chapterIndex)
  {
    try
    {
      return chapterAssetPacks[chapterIndex].inkRevisions[chapterAssetPacks[chapterIndex].inkRevisions.Count - 1].revision;
    }
    catch (System.Exception ex)
    {
      GameUtils.LogExceptionWithPrefix(ex);
      return 71;
    }
  }

  /// <summary>
  /// The positive form of ChapterLacksExtensionPackPlain: it returns true on the first matching
  /// element and false after scanning the whole list without a match.
  /// </summary>
  public bool ChapterHasExtensionPackPlain(int chapterIndex, int extensionPack)
  {
    for (int i = 0; i < chapterAssetPacks[chapterIndex].avatarExtensionPacks.Count; i++)
    {
      if (chapterAssetPacks[chapterIndex].avatarExtensionPacks[i] == extensionPack)
      {
        return true;
      }
    }
    return false;
  }
}
