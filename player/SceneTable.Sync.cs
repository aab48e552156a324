// The sync part's scene rows: the sign-in and promo-code popups of SceneStart's CommonUserInterface.
// Each popup slides and fades itself in and out: its object carries the CanvasGroup it fades and the
// AnimatedPopupManager its animatedPopupManager field refers to, as the scene holds it (a reference
// rows can't name, so it is set once SceneStart has loaded, before its first frame); the sign-in popups are
// hidden, as the scene holds them.
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddSyncRows()
    {
        Add("SceneStart",
            "CommonUserInterface/popupUsernameInput = CanvasGroup AnimatedPopupManager",
            "CommonUserInterface/popupPasswordInput = CanvasGroup AnimatedPopupManager",
            "CommonUserInterface/popupPromoCodes = CanvasGroup AnimatedPopupManager");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "SceneStart") return;
            CommonUserInterface ui = CommonUserInterface.Instance;
            ui.popupUsernameInput.animatedPopupManager = ui.popupUsernameInput.GetComponent<AnimatedPopupManager>();
            ui.popupPasswordInput.animatedPopupManager = ui.popupPasswordInput.GetComponent<AnimatedPopupManager>();
            ui.popupPromoCodes.animatedPopupManager = ui.popupPromoCodes.GetComponent<AnimatedPopupManager>();
            // the scene holds the sign-in popups hidden until the sign-in shows them
            ui.popupUsernameInput.gameObject.SetActive(false);
            ui.popupPasswordInput.gameObject.SetActive(false);
        };
    }
}
