/*
 * Watches each frame for a back-key release and, when every check allows it, fires the onClick of
 * the Button on the same GameObject, as if it had been tapped. A per-instance flag and a static
 * flag shared by all instances gate it, and each can be set through many one-line setters. Awake
 * fetches the Button once, and Update relies on that.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SystemBackButtonManager : MonoBehaviour
{
    private bool localEnabled = true;
    /// <summary>
    /// Static, so turning it off silences the back key for every instance at once, until any static
    /// setter turns it back on.
    /// </summary>
    private static bool globalEnabled = true;
    private Button button;
    /// <summary>
    /// Both scope fields go to SemaphoreManager.GreenLight, and both calls must return true before
    /// the click fires.
    /// </summary>
    public UiResetScope checkAgainstSemaphoreTag;
    public UiResetScope checkAgainstSemaphoreTag2;

    /// <summary>
    /// Every non-static setter here writes localEnabled and every static one writes globalEnabled,
    /// so any of them can be used.
    /// </summary>
    public void SetActiveLocal(bool value) => localEnabled = value;
    public static void SetActiveGlobal(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt9(bool value) => localEnabled = value;
    public static void SetGlobalEnabled(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt6(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt6(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt10(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt3(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt7(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt4(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt3(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt5(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt8(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt2(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt4(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt9(bool value) => globalEnabled = value;

    public void SetLocalEnabled(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt8(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt1(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt10(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt5(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt7(bool value) => globalEnabled = value;

    public void SetLocalEnabledAlt2(bool value) => localEnabled = value;
    public static void SetGlobalEnabledAlt1(bool value) => globalEnabled = value;


    void Awake()
    {
        // Stays null if this GameObject has no Button, and then Update never fires a click.
        button = gameObject.GetComponent<Button>();
    }

    void Update()
    {
        if (localEnabled && globalEnabled)
        {
            // Reacts on release, not press, so holding the key down gives one click.
            if (Input.GetKeyUp(KeyCode.Escape) || Input.GetButtonUp("Back"))
            {
                // The null check comes first, so interactable is never read on a missing Button,
                // and the semaphore calls run only for a usable button.
                if (null != this.button && this.button.interactable && SemaphoreManager.GreenLight(checkAgainstSemaphoreTag) && SemaphoreManager.GreenLight(checkAgainstSemaphoreTag2))
                {
                    this.button.onClick.Invoke();
                }
            }
        }
    }
}
