/*
 * Keeps one UI object's look in step with the account's bright or dark mode. Enabling subscribes
 * OnThemeChange to the "onThemeChange" event and applies the current mode at once, and disabling
 * unsubscribes unless the app is quitting. OnThemeChange reads the mode and hands it to SetTheme.
 * SetTheme finds the first list entry for that variant and copies its sprite and colours onto
 * whichever Image, Button and TextMeshProUGUI sit on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
public class ThemeManagerBundles : MonoBehaviour
{
    /// <summary>
    /// Only the first entry matching a variant is ever used, so later duplicates are ignored.
    /// </summary>
    [System.Serializable]
    public class CustomThemePropertiesBundles
    {
        public ThemeVariant themeType;
        public Sprite themeImageSprite;
        public Color32 themeColorText = new Color32(255,255,255,255);
        public Color32 themeColorSprite = new Color32(255,255,255,255);
    }

    public List<CustomThemePropertiesBundles> theme = new List<CustomThemePropertiesBundles>();

    /// <summary>
    /// Sets the shared quitting flag so that OnDisable, which Unity also runs during shutdown,
    /// leaves the dispatcher alone.
    /// </summary>
    private void OnApplicationQuit() {
        AppManager.isQuitting = true;
    }
    private void OnDisable()
    {
        if (AppManager.isQuitting) {return;}
        EventDispatcher.Instance.UnsubscribeC("onThemeChange", new UnityEngine.Events.UnityAction(OnThemeChange));
    }
    private void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("onThemeChange", new UnityEngine.Events.UnityAction(OnThemeChange));
        // Applies the current mode now, because a change made while disabled was never received.
        OnThemeChange();
    }
    public void OnThemeChange()
    {
        // Modes other than bright and dark fall through and leave the object unchanged.
        switch(Account.Instance2.GetBrightness()){
            case ThemeVariant.bright:
        SetTheme(ThemeVariant.bright);
        break;
    case ThemeVariant.dark:
        SetTheme(ThemeVariant.dark);
        break;
        }
    }
    public void SetTheme(ThemeVariant themeVariant)
    {
        // An Image with no sprite is skipped. When the entry's sprite is null, the image colour is
        // also kept, though the text colour below still changes.
        if(GetComponent<Image>() != null && GetComponent<Image>().sprite != null)
        {
            foreach(CustomThemePropertiesBundles imageProperties in theme)
            {
                if(imageProperties.themeType == themeVariant)
                {
                    if(imageProperties.themeImageSprite != null)
                    {
                        GetComponent<Image>().color = (Color32) imageProperties.themeColorSprite;
                    GetComponent<Image>().sprite = imageProperties.themeImageSprite;
                    }
                    break;
                }
            }
        }
        if(GetComponent<Button>() != null)
        {
            // SpriteState is a struct, so this is a copy. Edits take effect only through the
            // assignment back to the button after the loops.
            SpriteState spriteState = GetComponent<Button>().spriteState;
            // Only states that already have a sprite are swapped, and each gets the entry's single
            // sprite. For example, a button with just a pressed sprite keeps empty highlighted and
            // selected states.
            if(spriteState.highlightedSprite != null)
            {
                foreach(CustomThemePropertiesBundles highlightedProperties in theme)
                {
                    if(highlightedProperties.themeType == themeVariant)
                    {
                        if(highlightedProperties.themeImageSprite != null)
                        {
                            spriteState.highlightedSprite = highlightedProperties.themeImageSprite;
                        }
                        break;
                    }
                }
            }
            if(spriteState.pressedSprite != null)
            {
                foreach(CustomThemePropertiesBundles pressedProperties in theme)
                {
                    if(pressedProperties.themeType == themeVariant)
                    {
                        if(pressedProperties.themeImageSprite != null)
                        {
                            spriteState.pressedSprite = pressedProperties.themeImageSprite;
                        }
                        break;
                    }
                }
            }
            if(spriteState.selectedSprite != null)
            {
                foreach(CustomThemePropertiesBundles selectedProperties in theme)
                {
                    if(selectedProperties.themeType == themeVariant)
                    {
                        if(selectedProperties.themeImageSprite != null)
                        {
                            spriteState.selectedSprite = selectedProperties.themeImageSprite;
                        }
                        break;
                    }
                }
            }
            GetComponent<Button>().spriteState = spriteState;
        }
        if(GetComponent<TextMeshProUGUI>() != null)
        {
            foreach(CustomThemePropertiesBundles textProperties in theme)
            {
                if(textProperties.themeType == themeVariant)
                {
                    GetComponent<TextMeshProUGUI>().color = (Color32) textProperties.themeColorText;
                    // Returns after the first match. The text is the last step, so nothing is
                    // skipped.
                    return;
                }
            }
        }
    }
    private void Start()
    {
    }
}
