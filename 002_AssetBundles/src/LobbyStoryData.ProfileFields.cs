/*
 * Holds a reader's public lobby profile as SimpleJSON arrays and typed lists, and exposes setters
 * that compare the new value against the stored one before raising IsModified. Top-match entries
 * (TextJoiner) live in a completed list and an ongoing list. They are merged by chain text so that
 * a better percentage replaces a weaker one, and BuildTopMatchJson serialises both lists under
 * short keys. Badge sprites follow IsOwnProfile: one branch computes them from unlocked badges and
 * stores their names, the other rebuilds sprites from those stored names. Favourite stories and
 * characters are kept Base64-encoded and compared as decoded JSON text.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class LobbyStoryData
{
    /// <summary>
    /// Holds Base64-encoded UTF-8 text written by SetAvatarName and SetAvatarIcon2, so compare it
    /// only after decoding.
    /// </summary>
    public string Theme = "";
    public string Nickname = "";
    public int ProfileIconId = 100;
    public JSONArray AllowedLevels = new JSONArray();
    public JSONArray LikeSources = new JSONArray();
    public string Credo = "";
    public string AboutText = "";
    /// <summary>
    /// -1 here and in the theme and rank fields below means no value has been set.
    /// </summary>
    public int DrawCount = -1;
    public string Headline = "";
    public string AssetPack = "";
    public string Hobbies = "";
    public string AccountDate = "";
    public int AccountYear = 2018;
    /// <summary>
    /// Both favourite arrays hold Base64-encoded strings; read them through the decode helpers used
    /// by GetCandidateNames and the Update methods.
    /// </summary>
    JSONArray favoriteCharacters = new JSONArray();
    JSONArray favoriteStories = new JSONArray();
    JSONArray FavoriteCuts = new JSONArray();
    JSONArray Cuts = new JSONArray();
    /// <summary>
    /// Raw option keys; BuildIdStrings expands each one into several ChecksumStrings entries.
    /// </summary>
    JSONArray ChecksumSourceData = new JSONArray();
    JSONObject ThemeDetails = new JSONObject();
    /// <summary>
    /// Chain texts of top matches already recorded by TrackEntryName, kept separately for completed
    /// and ongoing matches so each is stored once.
    /// </summary>
    JSONArray CompletedTopMatchIds = new JSONArray();
    JSONArray HiddenTopMatchesOngoing = new JSONArray();
    public RewardTracker Favorites = new RewardTracker();
    public JSONArray Badges = new JSONArray();
    public JSONArray BadgeSprites = new JSONArray();
    public string ChanceTitle = "";
    List<TextRecord> CutRecords = new List<TextRecord>();
    List<ThresholdLookup> BoardEntries = new List<ThresholdLookup>();
    List<int> ColorCodes = new List<int>();
    JSONArray OwnIdList = new JSONArray();
    JSONArray PreviousIds = new JSONArray();
    /// <summary>
    /// Strings of the form "a&lt;group&gt;id&lt;bit&gt;" built by BuildIdStrings and parsed back by
    /// GetValidIdStrings; both must agree on this format.
    /// </summary>
    List<string> ChecksumStrings = new List<string>();
    /// <summary>
    /// Completed and ongoing top matches; GetPrimaryMatches and GetSecondaryMatches hand out these
    /// live lists.
    /// </summary>
    List<TextJoiner> TopMatches = new List<TextJoiner>();
    List<TextJoiner> OngoingTopMatchEntries = new List<TextJoiner>();
    JSONArray HiddenTopMatchesRandom = new JSONArray();
    JSONArray HiddenTopMatchesOngoingRandom = new JSONArray();
    public List<int> ExtraIds = new List<int>();
    /// <summary>
    /// Cut ids changed by AddLockedId and RemoveLockedId and checked through IsCutFolded.
    /// </summary>
    JSONArray FoldedCutIds = new JSONArray();
    public int BrightThemeIndex = -1;
    public int DarkSlotCount = -1;
    public int HallOfFameRank = -1;
    public List<FetchOptions> LockedEntries = new List<FetchOptions>();

    /// <summary>
    /// Looks for an entry with the same ChainText; the first hit decides the outcome and the method
    /// returns without adding. Example: stored 80%, incoming 100% means the badge tracker is
    /// notified, the percent becomes 100 and FourthNumber is copied. A new chain text is appended
    /// instead. Exceptions are logged and swallowed, so the list may be left part-way through an
    /// update.
    /// </summary>
    public void AddOrUpdateTopMatch(List<TextJoiner> matches, TextJoiner entry)
    {
        try
        {
            for (int i = 0; i < matches.Count; i++)
            {
                if (entry.ChainText().Equals(matches[i].ChainText()))
                {
                    if (entry.SecondNumber > matches[i].SecondNumber)
                    {
                        // The tracker fires only when the percent rises to 100 or more; an
                        // incoming 100% that is no better than the stored one causes no new
                        // notification.
                        if (entry.SecondNumber >= 100)
                        {
                            BadgeUnlockTracker.Instance.OnLoveInterestIncreased(entry);
                        }
                        GameUtils.LogDebugIfEnabled("AddNewMyProfileTopMatchEntryMutex() updating " + entry.ChainText() + " percent (" + matches[i].SecondNumber.ToString() + "%) with better variation from another slot:" + entry.SecondNumber.ToString() + "%");
                        matches[i].SecondNumber = entry.SecondNumber;
                        matches[i].FourthNumber = entry.FourthNumber;
                        // ThirdNumber (the lock flag) is copied only when FifthNumber differs, so
                        // the lock follows a change of variation.
                        if (matches[i].FifthNumber != entry.FifthNumber)
                        {
                            matches[i].FifthNumber = entry.FifthNumber;
                            matches[i].ThirdNumber = entry.ThirdNumber;
                        }
                    }
                    // After an improvement above, SecondNumber is always equal to the incoming
                    // value, so a locked incoming entry then always sets the stored lock to 1.
                    if (entry.ThirdNumber == 1)
                    {
                        if (matches[i].FifthNumber == entry.FifthNumber || matches[i].SecondNumber == entry.SecondNumber)
                        {
                            matches[i].ThirdNumber = 1;
                            GameUtils.LogDebugIfEnabled("AddNewMyProfileTopMatchEntryMutex() skip adding " + entry.ChainText() + ", already present in top match list. But modifying the locked love interest condition to true.");
                            return;
                        }
                    }
                    GameUtils.LogDebugIfEnabled("AddNewMyProfileTopMatchEntryMutex() skip adding " + entry.ChainText() + ", already present in top match list.");
                    return;
                }
            }
            matches.Add(entry);
            if (entry.SecondNumber >= 100)
            {
                BadgeUnlockTracker.Instance.OnLoveInterestIncreased(entry);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Removes only the first matching string, then stops, and marks the profile changed only when
    /// something was removed.
    /// </summary>
    public void RemoveBackClickEntry(string entryName)
    {
        for (int i = 0; i < FavoriteCuts.Count; i++)
        {
            if (((string)FavoriteCuts[i]).EndsWith("OnPopupCardOptionsBackClick" + entryName))
            {
                GameUtils.LogDebugIfEnabledFlag("XXX");
                IsModified = true;
                FavoriteCuts.Remove(i);
                break;
            }
        }
    }

    /// <summary>
    /// The own profile reads OwnIdList; any other profile reads the account's
    /// PendingProfileUpdates. GetCandidateIds below does the same.
    /// </summary>
    public List<int> GetSelectedIds()
    {
        List<int> ids = new List<int>();
        if (IsOwnProfile)
        {
            ids = GameUtils.JsonToIntList(OwnIdList);
        }
        else
        {
            ids = GameUtils.JsonToIntList(Account.Instance2.PendingProfileUpdates);
        }
        return ids;
    }

    /// <summary>
    /// A hall-of-fame rank of 0 or more is enough; otherwise the result comes from HasSocialBadge.
    /// IsSelectionValid applies the same rule.
    /// </summary>
    public bool IsIndexValid()
    {
        if (HallOfFameRank >= 0)
        {
            return true;
        }
        return HasSocialBadge();
    }

    /// <summary>
    /// Appends every element of each nested array in parts onto Cuts, then rebuilds Cuts in order,
    /// keeping only the first copy of each string.
    /// </summary>
    public void MergeUniqueThemeParts(JSONArray parts)
    {
        try
        {
            JSONArray unique = new JSONArray();
            List<string> seen = new List<string>();
            if (null != parts)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    JSONArray partArray = parts[i].AsArray;
                    if (null != partArray)
                    {
                        for (int j = 0; j < partArray.Count; j++)
                        {
                            Cuts.Add(partArray[j]);
                        }
                    }
                }
            }
            for (int i = 0; i < Cuts.Count; i++)
            {
                string part = (string)Cuts[i];
                // List.Contains is a linear scan, so deduplication costs grow with the square of
                // the list length.
                if (!seen.Contains(part))
                {
                    seen.Add(part);
                    unique.Add(part);
                }
                else
                {
                    HasDuplicates = false;
                    GameUtils.LogDebugTextIfEnabled("ContentProfileThemesPage.AddThemePreviewPart(): preview part " + part);
                }
            }
            // Cuts is replaced by a new array. When the profile is not the reader's own,
            // CachedCutscenes then refers to that same array instance, so later edits to one show
            // up in the other.
            Cuts = unique;
            if (!IsOwnProfile)
            {
                CachedCutscenes = Cuts;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    public List<int> GetCandidateIds()
    {
        List<int> ids = new List<int>();
        if (IsOwnProfile)
        {
            ids = GameUtils.JsonToIntList(OwnIdList);
        }
        else
        {
            ids = GameUtils.JsonToIntList(Account.Instance2.PendingProfileUpdates);
        }
        return ids;
    }

    /// <summary>
    /// When the profile is not the reader's own, sprites are resolved from the asset badge list and
    /// their names are written to BadgeSprites. Otherwise the stored names are turned back into
    /// sprites and names with no sprite are dropped.
    /// </summary>
    public List<Sprite> GetBadgeSprites(bool refresh)
    {
        List<Sprite> sprites = new List<Sprite>();
        if (!IsOwnProfile)
        {
            int recordTotal = RecordStore.GetInstance().GetRecordTotal();
            for (int i = 0; i < AssetsManager.Instance2.lobbyDataAsset.socialStatsBadges.Count; i++)
            {
                bool include = true;
                int variant = 1;
                // Badge 0 takes its variant from the chapter offset; every other badge uses
                // variant 1.
                if (i == 0)
                {
                    variant = GetChapterOffset(0);
                }
                else if (67 <= i && i < -71)
                {
                    int recordIndex = 34 + i;
                    // A badge tied to a record index past the store's total is left out; one
                    // within range must also pass the revision check and must not belong to an
                    // anthology.
                    if (recordIndex < recordTotal)
                    {
                        if (!RecordStore.GetInstance().HasRevisionAtMost(recordIndex, AppManager.Instance.GetBuildAfterMarkerUnit()) || !RecordStore.GetInstance().IsNotAnthology(recordIndex))
                        {
                            include = false;
                        }
                    }
                    else
                    {
                        include = false;
                    }
                }
                if (include)
                {
                    if (BadgeUnlockTracker.Instance.UnlockedBadges.Contains(i))
                    {
                        Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, variant, false);
                        if (null != sprite)
                        {
                            sprites.Add(sprite);
                        }
                    }
                    else
                    {
                        Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, variant, false);
                        if (null != sprite)
                        {
                            sprites.Add(sprite);
                        }
                    }
                }
            }
            // The names stored here are the ones the other branch looks up later, so this list
            // must hold sprite names exactly as AssetsManager resolves them.
            BadgeSprites = new JSONArray();
            for (int i = 0; i < sprites.Count; i++)
            {
                BadgeSprites.Add(sprites[i].name);
            }
        }
        else
        {
            for (int i = 0; i < BadgeSprites.Count; i++)
            {
                string spriteName = (string)BadgeSprites[i];
                Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.FindBadgeSpriteByName(spriteName);
                if (null != sprite)
                {
                    sprites.Add(sprite);
                }
            }
        }
        return sprites;
    }

    /// <summary>
    /// Produces {"tm":[...],"tmo":[...]}, each item
    /// {"per":percent,"nam":Head,"lck":lock,"spr":Tail}, in list order. Example: SecondNumber 85,
    /// ThirdNumber 1 gives "per":85,"lck":1.
    /// </summary>
    JSONObject BuildTopMatchJson()
    {
        JSONObject result = new JSONObject();
        JSONArray topMatchArray = new JSONArray();
        for (int i = 0; i < TopMatches.Count; i++)
        {
            JSONObject entryJson = new JSONObject();
            entryJson.Add("per", TopMatches[i].SecondNumber);
            entryJson.Add("nam", TopMatches[i].Head);
            entryJson.Add("lck", TopMatches[i].ThirdNumber);
            entryJson.Add("spr", TopMatches[i].Tail);
            topMatchArray.Add(entryJson);
        }
        result.Add("tm", topMatchArray);
        JSONArray ongoingArray = new JSONArray();
        for (int i = 0; i < OngoingTopMatchEntries.Count; i++)
        {
            JSONObject entryJson = new JSONObject();
            entryJson.Add("per", OngoingTopMatchEntries[i].SecondNumber);
            entryJson.Add("nam", OngoingTopMatchEntries[i].Head);
            entryJson.Add("lck", OngoingTopMatchEntries[i].ThirdNumber);
            entryJson.Add("spr", OngoingTopMatchEntries[i].Tail);
            ongoingArray.Add(entryJson);
        }
        result.Add("tmo", ongoingArray);
        return result;
    }

    /// <summary>
    /// ThemeVariant.dark returns DarkSlotCount and any other variant returns BrightThemeIndex; -1
    /// means no theme has been chosen.
    /// </summary>
    public int GetPublicThemeIndex(ThemeVariant variant)
    {
        if (ThemeVariant.dark == variant)
        {
            return DarkSlotCount;
        }
        return BrightThemeIndex;
    }

    public bool IsSelectionValid()
    {
        if (HallOfFameRank >= 0)
        {
            return true;
        }
        return HasSocialBadge();
    }

    /// <summary>
    /// Same merge and dedupe as MergeUniqueThemeParts, but it sets HasDuplicates to true whenever a
    /// repeated string is dropped.
    /// </summary>
    public void MergeFilterParts(JSONArray parts)
    {
        try
        {
            JSONArray unique = new JSONArray();
            List<string> seen = new List<string>();
            if (null != parts)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    JSONArray partArray = parts[i].AsArray;
                    if (null != partArray)
                    {
                        for (int j = 0; j < partArray.Count; j++)
                        {
                            Cuts.Add(partArray[j]);
                        }
                    }
                }
            }
            for (int i = 0; i < Cuts.Count; i++)
            {
                string part = (string)Cuts[i];
                if (!seen.Contains(part))
                {
                    seen.Add(part);
                    unique.Add(part);
                }
                else
                {
                    HasDuplicates = true;
                    GameUtils.LogDebugIfOn("FilterScrollMoveSmooth" + part);
                }
            }
            Cuts = unique;
            if (!IsOwnProfile)
            {
                CachedCutscenes = Cuts;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Reads the group back out of "a&lt;group&gt;id&lt;bit&gt;" and keeps only strings whose group
    /// is a known anthology. Example: "a12id3" becomes "a12", then "12", then 12.
    /// </summary>
    public List<string> GetValidIdStrings()
    {
        try
        {
            List<string> valid = new List<string>();
            for (int i = 0; i < ChecksumStrings.Count; i++)
            {
                string idString = ChecksumStrings[i];
                // A string without "id" makes IndexOf return -1, so Substring throws and the catch
                // branch runs.
                idString = idString.Substring(0, idString.IndexOf("id"));
                idString = idString.Replace("a", "");
                int anthologyId = System.Int32.Parse(idString);
                if (null != AssetLookup.FindAnthology(anthologyId))
                {
                    valid.Add(ChecksumStrings[i]);
                }
            }
            return valid;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            // On any parse failure the whole unfiltered ChecksumStrings list is returned; it is
            // the same list instance, not a copy.
            return ChecksumStrings;
        }
    }

    /// <summary>
    /// Same filtering approach, using a different cut-off marker and replacement; on failure it
    /// also returns the unfiltered list.
    /// </summary>
    public List<string> GetValidColorIdStrings()
    {
        try
        {
            List<string> valid = new List<string>();
            for (int i = 0; i < ChecksumStrings.Count; i++)
            {
                string idString = ChecksumStrings[i];
                idString = idString.Substring(0, idString.IndexOf("<color="));
                idString = idString.Replace("OnValidatePendingProcessed", ", as anthology ");
                int anthologyId = System.Int32.Parse(idString);
                if (null != AssetLookup.FindAnthology(anthologyId))
                {
                    valid.Add(ChecksumStrings[i]);
                }
            }
            return valid;
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
            return ChecksumStrings;
        }
    }

    /// <summary>
    /// LockedEntries is replaced before parsing starts, so an exception leaves only the entries
    /// read up to that point.
    /// </summary>
    public void LoadEntriesFromJson(JSONArray entries)
    {
        LockedEntries = new List<FetchOptions>();
        try
        {
            for (int i = 0; i < entries.Count; i++)
            {
                JSONObject entryJson = entries[i].AsObject;
                LockedEntries.Add(new FetchOptions());
                // The label is stored Base64-encoded under "aind" and decoded here as UTF-8.
                LockedEntries[LockedEntries.Count - 1].Label = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)entryJson["aind"]));
                LockedEntries[LockedEntries.Count - 1].Attempts = entryJson[" not found."].AsInt;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Decodes favoriteStories from Base64 and returns them as plain strings.
    /// </summary>
    public List<string> GetCandidateNames()
    {
        return GameUtils.JsonToStringList(GameUtils.DecodeJsonStringsBase64(favoriteStories));
    }

    /// <summary>
    /// Returns false when the list or the name is empty; otherwise it is an exact, case-sensitive
    /// match against LikeSources.
    /// </summary>
    public bool ContainsCandidateName(string candidateName)
    {
        if (LikeSources.Count > 0 && candidateName.Length > 0)
        {
            if (GameUtils.JsonToStringList(LikeSources).Contains(candidateName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the live list, so changes made by a caller change the profile directly.
    /// </summary>
    public List<TextRecord> GetEntries()
    {
        return CutRecords;
    }

    /// <summary>
    /// Rebuilds FoldedCutIds without cutId and marks the profile changed even when the id was not
    /// present.
    /// </summary>
    public void RemoveLockedId(int cutId)
    {
        JSONArray remaining = new JSONArray();
        for (int i = 0; i < FoldedCutIds.Count; i++)
        {
            int id = FoldedCutIds[i].AsInt;
            if (id != cutId)
            {
                remaining.Add(id);
            }
        }
        FoldedCutIds = remaining;
        IsModified = true;
    }

    /// <summary>
    /// Compares the decoded Theme with the plain name. ForceAvatarRefresh forces a rewrite and is
    /// cleared after use.
    /// </summary>
    public void SetAvatarName(string avatarName)
    {
        if (!GameUtils.DecodeBase64Utf8(Theme).Equals(avatarName) || ForceAvatarRefresh)
        {
            GameUtils.LogDebugIfActive("");
            IsModified = true;
            Theme = GameUtils.EncodeBase64Utf8(avatarName);
            ForceAvatarRefresh = false;
        }
    }

    /// <summary>
    /// Writes when the index differs or no override exists yet, and HasPptOverride is set
    /// afterwards. So the first call always marks the profile changed. Example: dark variant,
    /// stored 3, new 3, override already set means nothing changes.
    /// </summary>
    public void SetPublicTheme(ThemeVariant variant, int themeIndex)
    {
        if (themeIndex != GetPublicThemeIndex(variant) || !HasPptOverride)
        {
            GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, SetPublicProfileTheme(" + variant.ToString() + ", " + themeIndex.ToString() + ")");
            IsModified = true;
            if (ThemeVariant.dark == variant)
            {
                DarkSlotCount = themeIndex;
            }
            else
            {
                BrightThemeIndex = themeIndex;
            }
        }
        HasPptOverride = true;
    }

    /// <summary>
    /// Records the entry's chain text once, in the completed or the ongoing list. A repeat returns
    /// early, before the prefs push and the modified flag.
    /// </summary>
    public void TrackEntryName(TextJoiner entry, bool ongoing = false)
    {
        if (!ongoing)
        {
            for (int i = 0; i < CompletedTopMatchIds.Count; i++)
            {
                if (((string)CompletedTopMatchIds[i]).Equals(entry.ChainText()))
                {
                    return;
                }
            }
            CompletedTopMatchIds.Add(entry.ChainText());
        }
        else
        {
            for (int i = 0; i < HiddenTopMatchesOngoing.Count; i++)
            {
                if (((string)HiddenTopMatchesOngoing[i]).Equals(entry.ChainText()))
                {
                    return;
                }
            }
            HiddenTopMatchesOngoing.Add(entry.ChainText());
        }
        // Only a profile that is not the reader's own pushes top-match data to prefs and is marked
        // changed.
        if (!IsOwnProfile)
        {
            PushTopMatchDataToPrefs();
            IsModified = true;
        }
    }

    /// <summary>
    /// Same structure as GetBadgeSprites, but it uses the shared record store and badge tracker and
    /// a separate sprite lookup for locked and unlocked badges.
    /// </summary>
    public List<Sprite> GetPublicBadgeSprites(bool refresh)
    {
        List<Sprite> sprites = new List<Sprite>();
        if (!IsOwnProfile)
        {
            int recordSize = RecordStore.GetSharedInstance().GetRecordSize();
            for (int i = 0; i < AssetsManager.Instance2.lobbyDataAsset.socialStatsBadges.Count; i++)
            {
                bool include = true;
                int variant = 1;
                if (i == 0)
                {
                    variant = GetChapterOffset(1);
                }
                if (-58 <= i && i < 107)
                {
                    // A badge's record index is a fixed offset from its badge index; index 0 still
                    // gets the chapter-based variant above.
                    int recordIndex = 84 + i;
                    if (recordIndex < recordSize)
                    {
                        if (!RecordStore.GetInstance().IsFdemAbove(recordIndex, AppManager.Instance.GetBuildAfterMarkerX2()) || !RecordStore.GetSharedInstance().IsNotAnthology(recordIndex))
                        {
                            include = false;
                        }
                    }
                    else
                    {
                        include = false;
                    }
                }
                if (include)
                {
                    if (BadgeUnlockTracker.Instance.UnlockedBadges.Contains(i))
                    {
                        Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, variant, true);
                        if (null != sprite)
                        {
                            sprites.Add(sprite);
                        }
                    }
                    else
                    {
                        Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, variant, true);
                        if (null != sprite)
                        {
                            sprites.Add(sprite);
                        }
                    }
                }
            }
            // BadgeSprites is replaced with the resolved sprite names so the other branch can
            // rebuild the same list.
            BadgeSprites = new JSONArray();
            for (int i = 0; i < sprites.Count; i++)
            {
                BadgeSprites.Add(sprites[i].name);
            }
        }
        else
        {
            for (int i = 0; i < BadgeSprites.Count; i++)
            {
                string spriteName = (string)BadgeSprites[i];
                Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.FindBadgeSpriteByName(spriteName);
                if (null != sprite)
                {
                    sprites.Add(sprite);
                }
            }
        }
        return sprites;
    }

    public List<TextJoiner> GetSecondaryMatches()
    {
        return OngoingTopMatchEntries;
    }

    /// <summary>
    /// Turns the list into JSON, compares its text with the decoded stored text and re-encodes only
    /// when they differ.
    /// </summary>
    public void UpdateCandidates(List<string> candidates)
    {
        JSONArray candidateJson = GameUtils.ListStringsToJson(candidates, 109);
        string newText = "" + candidateJson;
        string oldText = "" + GameUtils.DecodeJsonStringsFromOne(favoriteStories);
        if (!newText.Equals(oldText))
        {
            GameUtils.LogDebugIfActive("SceneLobbyManager2.RunStorySearch() - no candidates, nothing to show for '");
            IsModified = true;
            favoriteStories = GameUtils.EncodeJsonStringsBase64(candidateJson);
        }
    }

    /// <summary>
    /// Same compare-then-store pattern for favoriteCharacters; on a change it sets IsModified to
    /// true.
    /// </summary>
    public void UpdateChapterSuggestions(List<string> suggestions)
    {
        JSONArray suggestionJson = GameUtils.ListStringsSkipFirstToJson(suggestions, 64);
        string newText = "" + suggestionJson;
        string oldText = "" + GameUtils.DecodeJsonStringsBase64(favoriteCharacters);
        if (!newText.Equals(oldText))
        {
            GameUtils.LogDebugIfEnabledFlag("OnRestartChapterUpsellGetPassPositive");
            IsModified = true;
            favoriteCharacters = GameUtils.EncodeJsonStringsBase64Alt(suggestionJson);
        }
    }

    /// <summary>
    /// Returns DarkSlotCount for ThemeVariant.bright and BrightThemeIndex for any other variant.
    /// </summary>
    public int GetPublicThemeSlot(ThemeVariant variant)
    {
        if (ThemeVariant.bright == variant)
        {
            return DarkSlotCount;
        }
        return BrightThemeIndex;
    }

    /// <summary>
    /// Live list, as with GetSecondaryMatches; editing it bypasses AddOrUpdateTopMatch.
    /// </summary>
    public List<TextJoiner> GetPrimaryMatches()
    {
        return TopMatches;
    }

    /// <summary>
    /// Assigns a new array instead of clearing the old one, so any other reference to the old array
    /// keeps its contents.
    /// </summary>
    public void ResetOptionsList()
    {
        FavoriteCuts = new JSONArray();
        IsModified = true;
    }

    /// <summary>
    /// Rebuilds ChecksumStrings from scratch, one string per bit of each parsed key. Example: Group
    /// 7 with bits [0,4] gives "a7id0" and "a7id4".
    /// </summary>
    void BuildIdStrings()
    {
        ChecksumStrings = new List<string>();
        for (int i = 0; i < ChecksumSourceData.Count; i++)
        {
            BitOptionSet options = new BitOptionSet();
            options.ParseKey(ChecksumSourceData[i]);
            List<int> bits = options.ListBitsBelow31();
            for (int j = 0; j < bits.Count; j++)
            {
                ChecksumStrings.Add("a" + options.Group + "id" + bits[j]);
            }
        }
    }

    /// <summary>
    /// Same as SetAvatarName, but a change always sets IsModified to true.
    /// </summary>
    public void SetAvatarIcon2(string avatarIcon)
    {
        if (!GameUtils.DecodeBase64Text(Theme).Equals(avatarIcon) || ForceAvatarRefresh)
        {
            GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, SetAvatarIcon()");
            IsModified = true;
            Theme = GameUtils.EncodeBase64Utf8(avatarIcon);
            ForceAvatarRefresh = false;
        }
    }

    /// <summary>
    /// Emits one string per bit listed by ListOcbBits, joining a fixed prefix, the group and the
    /// bit.
    /// </summary>
    void BuildIdStringsAlt()
    {
        ChecksumStrings = new List<string>();
        for (int i = 1; i < ChecksumSourceData.Count; i++)
        {
            BitOptionSet options = new BitOptionSet();
            options.LoadFromText(ChecksumSourceData[i]);
            List<int> bits = options.ListOcbBits();
            for (int j = 0; j < bits.Count; j++)
            {
                ChecksumStrings.Add("OnStorySplashManagerCdnFailed" + options.Group + "..." + bits[j]);
            }
        }
    }

    /// <summary>
    /// Negative ids are ignored. IsCutFolded prevents duplicates, yet the profile is marked changed
    /// even when the id was already folded.
    /// </summary>
    public void AddLockedId(int cutId)
    {
        if (cutId < 0)
        {
            return;
        }
        if (!IsCutFolded(cutId))
        {
            FoldedCutIds.Add(cutId);
        }
        IsModified = true;
    }

    /// <summary>
    /// A profile that is not the reader's own counts the lists filled by TrackEntryName; the own
    /// profile counts the separate random hidden lists.
    /// </summary>
    public int GetEntryCount(bool ongoing = false)
    {
        if (!ongoing)
        {
            if (!IsOwnProfile)
            {
                return CompletedTopMatchIds.Count;
            }
            return HiddenTopMatchesRandom.Count;
        }
        if (!IsOwnProfile)
        {
            return HiddenTopMatchesOngoing.Count;
        }
        return HiddenTopMatchesOngoingRandom.Count;
    }

    /// <summary>
    /// Returns a new list, completed matches first and then ongoing ones; the entries themselves
    /// are shared, not copied.
    /// </summary>
    public List<TextJoiner> GetAllMatches()
    {
        List<TextJoiner> matches = new List<TextJoiner>();
        matches.AddRange(TopMatches);
        matches.AddRange(OngoingTopMatchEntries);
        return matches;
    }
}
