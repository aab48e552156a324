/*
 * The settings popup. Screens open it through CommonUserInterface with three flags: whether it is
 * opened in the lobby, whether it comes from the home screen, and whether it comes from a special
 * level menu; ApplyLobbyLayout keeps those flags for the open popup without showing it. Its sign-in
 * button for a user name and password starts that sign-in through AccountSignInManager; its light/dark
 * switch steps the account's brightness and its language button the reading language. The static
 * fields are set by the lobby, story and content code for the popup to read: which options to show
 * (voice over, sound, languages the current chapter lacks), the current chapter's ink revision and
 * the CDN depot name. It slides and fades itself out on close, then tells the screen under it that it
 * closed, or, when the reading language changed while it was open, that the game needs a restart.
 */
using UnityEngine;

public class PopupSettingsManager : MonoBehaviour
{
    public static bool enableVoiceOverOptionInSettigs;
    public static bool forceHideSoundOption;
    public static bool excludeCurrentChapterMissingLanguages;
    public static int inkRevision;
    public static string cdnDepot = "";

    public AnimatedPopupManager animatedPopupManager;

    private LanguageCode languageOnShow;
    private bool isHome;
    private bool fromHome;
    private bool fromSpecialLevelMenu;

    public void Show(bool isHome, bool fromHome, bool fromSpecialLevelMenu)
    {
        if (!base.gameObject.activeSelf)
        {
            languageOnShow = LanguageManager.Instance.GetSelectedLanguage();
        }
        base.gameObject.SetActive(true);
        ApplyLobbyLayout(isHome, fromHome, fromSpecialLevelMenu);
    }

    public void ApplyLobbyLayout(bool isHome, bool fromHome, bool fromSpecialLevelMenu)
    {
        this.isHome = isHome;
        this.fromHome = fromHome;
        this.fromSpecialLevelMenu = fromSpecialLevelMenu;
    }

    /// <summary>
    /// The close button: another reading language asks for a restart, as the stories and texts shown
    /// are of the one before.
    /// </summary>
    public void Hide()
    {
        bool languageChanged = LanguageManager.Instance.GetSelectedLanguage() != languageOnShow;
        animatedPopupManager.HideAndDispatchEvent(languageChanged ? "OnSettingsPopupCloseAndNeedToRestartGame" : "OnSettingsPopupClose");
    }

    /// <summary>
    /// The popup's sign-in button for a user name and password: the user's own sign-in, with no
    /// other provider to fall back on.
    /// </summary>
    public void OnUserpassSignInClick()
    {
        AccountSignInManager.Instance.StartSignInLogic(LoginProvider.token, SaveSource.user, LoginProvider.none, 0);
    }

    /// <summary>
    /// The light/dark switch: the account's next brightness, saved, and every themed element redrawn.
    /// </summary>
    public void OnThemeClick()
    {
        Account.Instance2.CycleBrightness();
        Account.Instance2.SaveAll();
        EventDispatcher.Instance.Dispatch("onThemeChange", 0f);
    }

    /// <summary>
    /// The reading language button: the next supported language, while reading a chapter the next one
    /// the chapter has.
    /// </summary>
    public void OnLanguageClick()
    {
        if (excludeCurrentChapterMissingLanguages)
        {
            LanguageManager.Instance.NextLanguageForCurrentChapter();
        }
        else
        {
            LanguageManager.Instance.NextLanguage();
        }
    }
}
