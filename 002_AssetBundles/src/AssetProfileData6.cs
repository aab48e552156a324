/*
 * Builds a lazy, number-keyed cache over the sprites in liveProfileThemeThumbnails and answers
 * membership, count, sorted-number and sprite lookups from it. Six private Ensure methods each
 * scan the list for names starting with their own prefix, parse a number from the rest of the
 * name, and fill the same two cached fields. The public methods call one of them and then read
 * those fields. Every Ensure method returns at once when the dictionary already exists, so
 * whichever family is asked first fills the cache, and every later lookup of any family reads that
 * filling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu(fileName = "assetProfileData6", menuName = "ROMANCE/Create assetProfileData6", order = 1)]
public partial class AssetProfileData6 : ScriptableObject
{
    /// <summary>
    /// Name prefix for the live family; only sprites whose names start with it enter the cache
    /// built by EnsureThumbnailsByIndexInitialized.
    /// </summary>
    public const string THUMBNAIL_NAME_PREFIX = "liveprofilethemethumb";

    /// <summary>
    /// Source sprites set in the inspector. Null entries and names that do not match the scanned
    /// prefix are skipped. List order matters only for duplicate numbers, where the earlier sprite
    /// wins.
    /// </summary>
    public List<Sprite> liveProfileThemeThumbnails;

    /// <summary>
    /// Number-to-sprite cache shared by all six Ensure methods. Null means it is not built yet;
    /// once built, nothing in this class rebuilds or clears it. Being non-serialized, it starts as
    /// null whenever Unity loads the asset.
    /// </summary>
    [NonSerialized]
    private Dictionary<int, Sprite> thumbnailsByIndex = null;

    /// <summary>
    /// Keys of thumbnailsByIndex, sorted ascending after a build that finishes. The has-any and
    /// has-many checks read its Count, and the index getters copy it.
    /// </summary>
    [NonSerialized]
    private List<int> thumbnailIndices;

    /// <summary>
    /// Builds the live family: sprites named THUMBNAIL_NAME_PREFIX followed by a number, keyed by
    /// numbers 0 and up.
    /// </summary>
    private void EnsureThumbnailsByIndexInitialized()
    {
        // Any earlier build, of this or any other family, ends the call here, so the cache is
        // filled at most once.
        if (thumbnailsByIndex != null)
        {
            return;
        }

        // Both collections are created before the scan. A null list or a thrown exception
        // therefore still leaves empty or partial collections, which count as built and are not
        // retried.
        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 0; i < liveProfileThemeThumbnails.Count; i++)
            {
                // Null sprite slots are skipped before their name is read.
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith(THUMBNAIL_NAME_PREFIX))
                    {
                        continue;
                    }

                    // The text after the prefix is passed through GameUtils.KeepDigitChars and
                    // then parsed. For a sprite named the prefix followed by 12, the suffix is 12
                    // and the sprite is stored under key 12.
                    string strIndexSuffix = GameUtils.KeepDigitChars(
                        spriteName.Substring(THUMBNAIL_NAME_PREFIX.Length));

                    int nIndex = -1;
                    // A sprite is skipped on a parse failure (empty or out-of-range text), on a
                    // number already taken by an earlier sprite, or on a negative number. The
                    // first sprite in list order therefore keeps each number.
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=0)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            // Indices are added in list order, so this sort is what makes every index getter
            // return ascending numbers. An exception before this point leaves them unsorted.
            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            // The error is logged and swallowed, and the partly filled cache stays in place for
            // later calls.
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Same scan as the live family, but for names starting with rt. It drops the first two
    /// characters before KeepDigitChars and accepts only numbers 1 and up, so a name whose number
    /// is 0 is left out.
    /// </summary>
    private void EnsureRtIndicesInitialized()
    {
        if (thumbnailsByIndex != null)
        {
            return;
        }

        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 0; i < liveProfileThemeThumbnails.Count; i++)
            {
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith("rt"))
                    {
                        continue;
                    }

                    string strIndexSuffix = GameUtils.KeepDigitChars(
                        spriteName.Substring("ok".Length));

                    int nIndex = -1;
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=1)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Premium family: matches the name prefix shown. Because the dropped length is zero, the whole
    /// name goes to GameUtils.FilterLogText before parsing. Numbers from 0 up are kept.
    /// </summary>
    private void EnsurePremiumIndicesInitialized()
    {
        if (thumbnailsByIndex != null)
        {
            return;
        }

        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 1; i < liveProfileThemeThumbnails.Count; i++)
            {
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith("OnLoungePremiumChoiceException"))
                    {
                        continue;
                    }

                    string strIndexSuffix = GameUtils.FilterLogText(
                        spriteName.Substring("".Length));

                    int nIndex = -1;
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=0)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Lounge family: uses the same name prefix as the premium scan, but drops two characters,
    /// filters through KeepDigitChars and scans every position. Since the cache is shared, only
    /// whichever of the two is called first fills it.
    /// </summary>
    private void EnsureLoungeIndicesInitialized()
    {
        if (thumbnailsByIndex != null)
        {
            return;
        }

        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 0; i < liveProfileThemeThumbnails.Count; i++)
            {
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith("OnLoungePremiumChoiceException"))
                    {
                        continue;
                    }

                    string strIndexSuffix = GameUtils.KeepDigitChars(
                        spriteName.Substring("ok".Length));

                    int nIndex = -1;
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=0)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Xxx family: names starting with XXX, with the first five characters dropped before
    /// GameUtils.FilterLogText, keyed by numbers 1 and up.
    /// </summary>
    private void EnsureXxxIndicesInitialized()
    {
        if (thumbnailsByIndex != null)
        {
            return;
        }

        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 1; i < liveProfileThemeThumbnails.Count; i++)
            {
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith("XXX"))
                    {
                        continue;
                    }

                    string strIndexSuffix = GameUtils.FilterLogText(
                        spriteName.Substring("fps60".Length));

                    int nIndex = -1;
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=1)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Capped family: names starting with the prefix shown. The number of characters dropped before
    /// KeepDigitChars is the length of a second string, and numbers from 1 up are kept.
    /// </summary>
    private void EnsureCappedIndicesInitialized()
    {
        if (thumbnailsByIndex != null)
        {
            return;
        }

        thumbnailsByIndex = new Dictionary<int, Sprite>();

        thumbnailIndices = new List<int>();

        try
        {
            if (liveProfileThemeThumbnails == null)
            {
                return;
            }

            for (int i = 1; i < liveProfileThemeThumbnails.Count; i++)
            {
                if (null!=liveProfileThemeThumbnails[i])
                {
                    string spriteName = liveProfileThemeThumbnails[i].name;
                    if (!spriteName.StartsWith(" looks - choice meta capped to "))
                    {
                        continue;
                    }

                    string strIndexSuffix = GameUtils.KeepDigitChars(
                        spriteName.Substring(" < MIN_TOP - no results (".Length));

                    int nIndex = -1;
                    if (int.TryParse(strIndexSuffix, out nIndex) && !thumbnailsByIndex.ContainsKey(nIndex)&&nIndex>=1)
                    {
                        thumbnailsByIndex.Add(
                            nIndex,
                            liveProfileThemeThumbnails[i]);

                        thumbnailIndices.Add(nIndex);
                    }
                }
            }

            thumbnailIndices.Sort();
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Membership checks. The Rt, Live, Capped, Lounge and Xxx variants differ only in which Ensure
    /// method they call first, and each answers from whatever the shared cache already holds.
    /// </summary>
    public bool HasRtIndexEntry(int eid) {
        EnsureRtIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasRtIndex(int eid) {
        EnsureRtIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasRtIndexValue(int eid) {
        EnsureRtIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasLiveIndexEntry(int eid) {
        EnsureThumbnailsByIndexInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndexEntry(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasLoungeIndex(int eid) {
        EnsureLoungeIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndex(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndexFlag(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndexName(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndexKey(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasCappedIndexValue(int eid) {
        EnsureCappedIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    /// <summary>
    /// True when the cache holds at least one number; the four live has-any variants behave
    /// identically.
    /// </summary>
    public bool HasLiveIndexSet()
    {
        EnsureThumbnailsByIndexInitialized();

        return thumbnailIndices.Count > 0;
    }

    public bool HasLiveIndexAny()
    {
        EnsureThumbnailsByIndexInitialized();

        return thumbnailIndices.Count > 0;
    }

    public bool HasLiveIndexList()
    {
        EnsureThumbnailsByIndexInitialized();

        return thumbnailIndices.Count > 0;
    }

    public bool HasLiveIndices()
    {
        EnsureThumbnailsByIndexInitialized();

        return thumbnailIndices.Count > 0;
    }

    /// <summary>
    /// True only with two or more cached numbers: false for keys {3}, true for {3, 5}.
    /// </summary>
    public bool HasManyXxxIndexList()
    {
        EnsureXxxIndicesInitialized();

        return thumbnailIndices.Count > 1;
    }

    public bool HasManyCappedIndices()
    {
        EnsureCappedIndicesInitialized();

        return thumbnailIndices.Count > 1;
    }

    public bool HasXxxIndex(int eid) {
        EnsureXxxIndicesInitialized();
        return thumbnailsByIndex.ContainsKey(eid);
    }

    public bool HasManyXxxIndices()
    {
        EnsureXxxIndicesInitialized();

        return thumbnailIndices.Count > 1;
    }

    public bool HasManyLiveIndices()
    {
        EnsureThumbnailsByIndexInitialized();

        return thumbnailIndices.Count > 1;
    }

    /// <summary>
    /// Index getters return a new list on each call, so callers may sort or edit it without
    /// touching the cache. An empty cache gives an empty list, never null.
    /// </summary>
    public List<int> GetRtIndexCopy()
    {
        EnsureRtIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetLoungeIndexCopy()
    {
        EnsureLoungeIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetLiveIndices()
    {
        EnsureThumbnailsByIndexInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetPremiumIndexCopy()
    {
        EnsurePremiumIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetXxxIndices()
    {
        EnsureXxxIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetCappedIndices()
    {
        EnsureCappedIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetLiveIndexCopy()
    {
        EnsureThumbnailsByIndexInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetPremiumIndices()
    {
        EnsurePremiumIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetLoungeIndexSnapshot()
    {
        EnsureLoungeIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetRtIndexSnapshot()
    {
        EnsureRtIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetLoungeIndices()
    {
        EnsureLoungeIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    public List<int> GetRtIndices()
    {
        EnsureRtIndicesInitialized();

        return new List<int>(thumbnailIndices);
    }

    /// <summary>
    /// Returns the sprite stored under eid, or null when eid has no entry, so callers must check
    /// for null.
    /// </summary>
    public Sprite GetRtThumbnail(int eid)
    {
        EnsureRtIndicesInitialized();
        Sprite foundSprite = null;

        if (thumbnailsByIndex.TryGetValue(eid, out foundSprite))
        {
            return foundSprite;
        }

        return null;
    }

    /// <summary>
    /// Live lookups trigger the live build, but if another family filled the cache first, they
    /// return that family's sprites.
    /// </summary>
    public Sprite GetLiveThumbnail(int eid)
    {
        EnsureThumbnailsByIndexInitialized();
        Sprite foundSprite = null;

        if (thumbnailsByIndex.TryGetValue(eid, out foundSprite))
        {
            return foundSprite;
        }

        return null;
    }

    public Sprite GetRtThumbnailEntry(int eid)
    {
        EnsureRtIndicesInitialized();
        Sprite foundSprite = null;

        if (thumbnailsByIndex.TryGetValue(eid, out foundSprite))
        {
            return foundSprite;
        }

        return null;
    }

    public Sprite GetLiveThumbnailValue(int eid)
    {
        EnsureThumbnailsByIndexInitialized();
        Sprite foundSprite = null;

        if (thumbnailsByIndex.TryGetValue(eid, out foundSprite))
        {
            return foundSprite;
        }

        return null;
    }

    /// <summary>
    /// Same lookup as GetLiveThumbnail, with the same shared-cache behaviour and null on a miss.
    /// </summary>
    public Sprite GetLiveThumbnailEntry(int eid)
    {
        EnsureThumbnailsByIndexInitialized();
        Sprite foundSprite = null;

        if (thumbnailsByIndex.TryGetValue(eid, out foundSprite))
        {
            return foundSprite;
        }

        return null;
    }
}
