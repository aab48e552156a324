/*
 * Other names the callers use for AssetProfileData's lookups; each calls the one it stands for.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class AssetProfileData : ScriptableObject
{
    public Sprite[] GetSpriteArrayOfEnabledCharactersForCharacterPage()
    {
        return GetActiveCharListH().ToArray();
    }

    /// <summary>
    /// Drops the theme sprites that are missing (null) from the active list.
    /// </summary>
    public void RemoveInvalidProfileThemes()
    {
        GetActiveThemeListE().RemoveAll(sprite => null == sprite);
    }

    // Drops the sprite lists gathered from the profile packs.
    public void ClearLoungeBadgeData() { ResetShardLists(); }
    public void Release() { ResetShardLists(); }
    public void ReleaseAssets() { ResetShardLists(); }
    public void ReleaseData() { ResetShardLists(); }

    // Gathers the theme sprites of the registered packs again.
    public void Reload() { FlattenThemeShardsC(); }

    // The profile theme sprites.
    public List<Sprite> GetAllSprites() { return GetActiveThemeListE(); }
    public List<Sprite> GetAllSpritesAlt() { return GetActiveThemeListE(); }
    public List<Sprite> ReturnAll() { return GetActiveThemeListE(); }
    public List<Sprite> ReturnAll_Frame() { return GetActiveThemeListE(); }
    public List<Sprite> ReturnAllEventFrames() { return GetActiveThemeListE(); }

    // The profile character (avatar) sprites.
    public List<Sprite> AvatarDefaultCharacter() { return GetActiveCharListH(); }
    public List<Sprite> GetAllCharacterSprites() { return GetActiveCharListH(); }
    public List<Sprite> GetCharacterSprites() { return GetActiveCharListH(); }
    public List<Sprite> GetDefaultCharacterSprites() { return GetActiveCharListH(); }
    public List<Sprite> ReturnAllCharacterAvatars() { return GetActiveCharListH(); }
    public List<Sprite> GetAvatarItems() { return GetActiveCharListH(); }
    public List<Sprite> GetAvatarSprites() { return GetActiveCharListH(); }
    public List<Sprite> GetDefaultAvatarSprites() { return GetActiveCharListH(); }
    public List<Sprite> GetFreeAvatarSprites() { return GetActiveCharListH(); }
    public List<Sprite> GetOutlinedAvatarSprites() { return GetActiveCharListH(); }
    public List<Sprite> ReturnAll_Avartar() { return GetActiveCharListH(); }

    // The plain (not live) theme sprite of a theme id.
    public Sprite GetAvatarTheme(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetCharacterTheme(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetFrameTheme(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetInfoDataForAvatarFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetInfoDataForAvatarFrameAlt(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetInfoDataForCharacterFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetInfoDataForCharacterFrameAlt(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetInfoDataForLiveFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetLiveAvatarFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetLiveCharacterFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetLiveProfileOverlaySprite(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetLiveThemeFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite GetLiveProfileThemeByIndex(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite ReturnTheme(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite ReturnFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite ReturnEventFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }
    public Sprite ReturnThemeFrame(int profileThemeId) { return TryGetPlainThemeSprite(profileThemeId); }

    // A character sprite by name.
    public Sprite GetAvatarImageSpriteByID(string charName) { return FindCharSpriteD(charName, false); }
    public Sprite GetProfileSprite(string charName) { return FindCharSpriteD(charName, false); }

    // A character sprite by name.
    public Sprite GetCharacterSprite(string charName, bool considerCDNPreviews) { return FindCharSpriteD(charName, considerCDNPreviews); }
    public Sprite GetPortraitSprite(string charName, bool considerCDNPreviews) { return FindCharSpriteD(charName, considerCDNPreviews); }

    // A cutscene thumbnail by name.
    public Sprite GetCutsceneThumbSprite(string name) { return FindCutsceneSpriteG(name); }
    public Sprite GetCutsceneThumbnail(string name) { return FindCutsceneSpriteG(name); }

    // The default theme sprite.
    public Sprite GetDefaultAvatar() { return GetDefaultThemeSpriteH(); }

    // A random theme sprite.
    public Sprite PickDefaultAvatar() { return PickRandomThemeA(); }

    // Top match rows of an anthology for one id.
    public JSONArray GetCharacterEntries(int anthologyIndex, string oid) { return GetAnthologyEntriesOidMatch(anthologyIndex, oid); }
    public JSONArray GetRows(int anthologyIndex, string oid) { return GetAnthologyEntriesOidMatch(anthologyIndex, oid); }

    // Top match rows of an anthology.
    public JSONArray GetCharacters(int anthologyIndex) { return GetAnthologyEntriesByAnt(anthologyIndex); }
    public JSONArray GetEntriesForAnthology(int anthologyIndex) { return GetAnthologyEntriesByAnt(anthologyIndex); }

    // All top match rows.
    public JSONArray GetDataArray() { return LoadTopMatchBalance(); }
    public JSONArray GetProfileData() { return LoadTopMatchBalance(); }
    public JSONArray GetLanguageStringsCatalogSource() { return LoadTopMatchBalance(); }

    // The available achievement names.
    public List<string> GetAchievementList() { return LoadAchievementNamesF(); }
    public List<string> GetAllAchievements() { return LoadAchievementNamesF(); }
    public List<string> GetAnthologyAchievementsData() { return LoadAchievementNamesF(); }
    public List<string> GetProfileActiveParallaxEffectsList() { return LoadAchievementNamesF(); }
    public List<string> GetProfileBlockEmojiPackList() { return LoadAchievementNamesF(); }

    // The loaded live profile themes.
    public List<AssetLiveProfileTheme> GetEventProfileThemes() { return GetLiveThemeAssetsA(); }
    public List<AssetLiveProfileTheme> GetLiveProfileThemes() { return GetLiveThemeAssetsA(); }
    public List<AssetLiveProfileTheme> ReturnAllLiveProfileThemes() { return GetLiveThemeAssetsA(); }
    public List<AssetLiveProfileTheme> GetLiveProfileAvatarThemes() { return GetLiveThemeAssetsA(); }

    // A string from the top match balance.
}
