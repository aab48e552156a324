/*
 * Keeps exactly one theme object from the themes list active, chosen from the saved "ltwt" integer
 * preference unless a static lock pins the theme last shown. Avatar URLs and top-match data are
 * sent to every theme, active or not. Avatar URLs are gathered for each anthology that any theme
 * refers to, preferring the avatar of the saved story at the anthology's default slot and
 * otherwise the anthology's own active avatar. Awake can refresh avatar data before choosing the
 * theme, so themes get URLs before InitializeFromPlayerPrefs runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyTopMatchSelectorManager : MonoBehaviour
{

    public List<LobbyTopMatchManager> themes = new List<LobbyTopMatchManager>();
    /// <summary>
    /// Read only in Awake, so it must be set before this object awakes to have any effect.
    /// </summary>
    public static bool updatePlayerPrefsWithAvatarDataOnAwake = false;
    /// <summary>
    /// Static, so the last shown theme outlives this object; none means no theme has been shown
    /// yet.
    /// </summary>
    static HolidayMode currentTheme = HolidayMode.none;
    static bool themeChangeLocked = false;

    void Awake()
    {
        if (updatePlayerPrefsWithAvatarDataOnAwake)
        {
            UpdatePlayerPrefsWithAvatarData(false);
        }
        UpdateThemes();
    }

    public void UpdatePlayerPrefsWithAvatarData(bool useDefault)
    {
        // Distinct anthology indices used by any theme; themes with a negative index are skipped.
        List<int> anthologyIndices = new List<int>();
        for (int i = 0; i < themes.Count; i++)
        {
            if (themes[i].applicableAvatarAnthology >= 0 && !anthologyIndices.Contains(themes[i].applicableAvatarAnthology))
            {
                anthologyIndices.Add(themes[i].applicableAvatarAnthology);
            }
        }
        List<string> urls = new List<string>();
        bool useDefaultRequested = useDefault;
        for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; ++i)
        {
            if (null != AssetsManager.Instance2.anthologyAssets[i] && anthologyIndices.Contains(AssetsManager.Instance2.anthologyAssets[i].header.index))
            {
                AnthologySave af = Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[i].header.index);
                if (af != null)
                {
                    // useDefault starts from the caller's value for each anthology, so a fallback
                    // here does not carry over to later anthologies in this loop.
                    useDefault = useDefaultRequested;
                    if (!useDefault)
                    {
                        // Try get saved location
                        if (af.GetDefaultSlotValue(-1) >= 0)
                        {
                            int storyIndex = af.GetDefaultSlotValue(-1);
                            // Clamps a slot value past the end to the last story, e.g. slot 5 with
                            // 3 stories gives index 2.
                            if (storyIndex > AssetsManager.Instance2.anthologyAssets[i].header.availableStories.Count - 1)
                            {
                                storyIndex = AssetsManager.Instance2.anthologyAssets[i].header.availableStories.Count - 1;
                            }
                            StorySaveData pmh = Account.Instance2.FindStorySave(AssetsManager.Instance2.anthologyAssets[i].header.availableStories[storyIndex], -1);
                            // Falls back one story only once, e.g. a missing save at index 2 tries
                            // index 1, but index 0 has no fallback.
                            if (pmh == null && storyIndex > 0)
                            {
                                storyIndex -= 1;
                                pmh = Account.Instance2.FindStorySave(AssetsManager.Instance2.anthologyAssets[i].header.availableStories[storyIndex], -1);
                            }
                            if (pmh != null)
                            {
                                // Only the body asset id is checked; an empty one switches to the
                                // anthology's own avatar below.
                                if (pmh.Body.GetActiveAvatar().Lines[0].Length > 0)
                                {
                                    if (!urls.Contains(pmh.Body.GetActiveAvatar().Lines[0]))
                                    {
                                        urls.Add(pmh.Body.GetActiveAvatar().Lines[0]);
                                    }
                                }
                                else
                                {
                                    useDefault = true;
                                }
                            }
                            else
                            {
                                useDefault = true;
                            }
                        }
                        else
                        {
                            useDefault = true;
                        }
                    }
                    // Runs both when the caller asked for defaults and when a fallback above set
                    // useDefault; duplicates are never added.
                    if (useDefault && af.GetActiveAvatar().Lines[0].Length > 0 && !urls.Contains(af.GetActiveAvatar().Lines[0]))
                    {
                        urls.Add(af.GetActiveAvatar().Lines[0]);
                    }
                }
            }
        }
        for (int i = 0; i < themes.Count; i++)
        {
            themes[i].UpdatePlayerPrefsWithAvatarData(urls);
        }
    }
    
    public void UpdatePlayerPrefsWithTopMatchData(List<TextJoiner> entries, List<string> keys)
    {
        for (int i = 0; i < themes.Count; i++)
        {
            themes[i].UpdatePlayerPrefsWithTopMatchData(entries, keys);
        }
    }

    public void UpdateThemes()
    {
        // Vacation is shown when no choice has been saved.
        HolidayMode selectedTheme = HolidayMode.vacation;
        if (PlayerPrefs.HasKey("ltwt"))
        {
            selectedTheme = (HolidayMode)PlayerPrefs.GetInt("ltwt");
        }
        // The lock applies only after some theme has been shown, so the first call always follows
        // the saved choice.
        if (themeChangeLocked && currentTheme != HolidayMode.none)
        {
            selectedTheme = currentTheme;
        }
        for (int i = 0; i < themes.Count; i++)
        {
            
            // If no theme matches, all are hidden and currentTheme keeps its old value; if several
            // match, all are shown and the last sets currentTheme.
            if (themes[i].themeType == selectedTheme)
            {
                themes[i].gameObject.SetActive(true);
                themes[i].InitializeFromPlayerPrefs();
                currentTheme=themes[i].themeType;
            }
            else
            {
                themes[i].gameObject.SetActive(false);
            }
            
        }
    }

    /// <summary>
    /// Returns true for an empty themes list.
    /// </summary>
    public bool IsAvatarPrefsDataInitialized()
    {
        for (int i = 0; i < themes.Count; i++)
        {
            if (!themes[i].IsAvatarPrefsDataInitialized())
            {
                return false;
            }
        }
        return true;
    }

    private static LobbyTopMatchSelectorManager instance = null;
    /// <summary>
    /// Searches the scene on each access while no instance is cached, and can still return null.
    /// </summary>
    public static LobbyTopMatchSelectorManager Instance { get { InitializeInstance(); return instance; } }

    private void Start()
    {

    }

    void OnDestroy()
    {
        // Clearing the cache makes the next Instance access search the scene again.
        instance = null;
    }

    public static void InitializeInstance()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(LobbyTopMatchSelectorManager)) as LobbyTopMatchSelectorManager;
            if (!instance)
            {
                GameUtils.LogDebugIfOn("There needs to be one active LobbyTopMatchSelectorManager script on a GameObject in your scene.");
            }
        }//if
    }

    public static bool InstanceInitialized()
    {
        return instance != null;
    }

    public static void LockThemeChange()
    {
        // Static, so the lock holds across new instances until UnlockThemeChange is called.
        themeChangeLocked = true;
    }

    public static void UnlockThemeChange()
    {
        themeChangeLocked = false;
    }
}
