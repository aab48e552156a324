// The sync part's scene rows: the sign-in and promo-code popups of SceneStart's CommonUserInterface.
// Each popup slides and fades itself in and out: its object carries the CanvasGroup it fades and the
// AnimatedPopupManager its animatedPopupManager field refers to, as the scene holds it; the sign-in
// popups are hidden, as the scene holds them.
public static partial class SceneTable
{
    static partial void AddSyncRows()
    {
        Add("SceneStart",
            "CommonUserInterface/popupUsernameInput = PopupUsernameInput CanvasGroup AnimatedPopupManager",
            "PopupUsernameInput.animatedPopupManager = @CommonUserInterface/popupUsernameInput",
            "PopupUsernameInput.go.active = False",
            "CommonUserInterface/popupPasswordInput = PopupPasswordInput CanvasGroup AnimatedPopupManager",
            "PopupPasswordInput.animatedPopupManager = @CommonUserInterface/popupPasswordInput",
            "PopupPasswordInput.go.active = False",
            "CommonUserInterface/popupPromoCodes = PopupPromoCodes CanvasGroup AnimatedPopupManager",
            "PopupPromoCodes.animatedPopupManager = @CommonUserInterface/popupPromoCodes");
    }
}
