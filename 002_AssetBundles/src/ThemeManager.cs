/*
 * Gives one UI element the look of the current light or dark mode. OnEnable subscribes
 * OnThemeChange to the "onThemeChange" event and calls it once at once; OnThemeChange reads the
 * account's brightness and passes it to SetTheme. SetTheme swaps the Image sprite and the Button
 * state sprites for Resources sprites whose names carry the variant prefix, colours the Image and
 * text from the matching theme entry, and resets the locked thumbnails of every achievement grid
 * item in the scene. OnDisable unsubscribes, except once OnApplicationQuit has set
 * AppManager.isQuitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TMPro;



public class ThemeManager : MonoBehaviour
{
    [Serializable]
    public class CustomThemeProperties
    {
        public ThemeVariant themeType;

        /// <summary>
        /// Both colours default to opaque white, so an entry left unedited leaves text and sprites
        /// uncoloured.
        /// </summary>
        public Color32 themeColorText = new Color32(255, 255, 255, 255);
        public Color32 themeColorSprite = new Color32(255, 255, 255, 255);
    }

    /// <summary>
    /// The first entry whose themeType matches the variant is used; if none matches, the colours
    /// are left unchanged.
    /// </summary>
    public List<CustomThemeProperties> theme;

    private void OnDisable()
    {
        // AppManager.isQuitting is set by OnApplicationQuit, so no unsubscribe call reaches
        // EventDispatcher.Instance during shutdown.
        if (AppManager.isQuitting)
        {
            return;
        }

        EventDispatcher.Instance.UnsubscribeC("onThemeChange", OnThemeChange);
    }

    public void     SetTheme(ThemeVariant themeVariant)
    {
        // The enum value 0 gets no prefix and uses the bare sprite name; any other variant puts
        // its enum name in front, so a base name "Panel" would load "darkPanel" for dark.
        string	prefix = (themeVariant == 0) ? "" : themeVariant.ToString();

        if (GetComponent<Image>() != null)
        {
            if (GetComponent<Image>().sprite != null)
            {
                string spriteName = GetComponent<Image>().sprite.name;

                // The loop removes every variant name from the name before the new prefix is
                // added.
                foreach (ThemeVariant variant in Enum.GetValues(typeof(ThemeVariant)))
                {
                    spriteName = spriteName.Replace(variant.ToString(), "");
                }

                spriteName = prefix + spriteName;

                // Resources.Load returns null when no such sprite exists, and the current sprite
                // is then kept.
                Sprite tempSprite = Resources.Load<Sprite>(spriteName);

                if (null != tempSprite)
                {
                    GetComponent<Image>().sprite = tempSprite;
                }
            }

            foreach (CustomThemeProperties tp in theme)
            {
                if (tp.themeType == themeVariant)
                {
                    GetComponent<Image>().color = tp.themeColorSprite;
                    break;
                }
            }
        }



        if (GetComponent<Button>() != null)
        {
            // SpriteState is a struct, so the edits below change a copy that must be assigned back
            // to the Button.
            SpriteState spriteState = GetComponent<Button>().spriteState;

            if (spriteState.highlightedSprite != null)
            {
                string highlightedName = spriteState.highlightedSprite.name;

                foreach (ThemeVariant variant in Enum.GetValues(typeof(ThemeVariant)))
                {
                    highlightedName = highlightedName.Replace(variant.ToString(), "");
                }

                highlightedName = prefix + highlightedName;

                Sprite tempSprite = Resources.Load<Sprite>(highlightedName);

                if (null != tempSprite)
                {
                    spriteState.highlightedSprite = tempSprite;
                }
            }

            if (spriteState.pressedSprite != null)
            {
                string pressedName = spriteState.pressedSprite.name;

                foreach (ThemeVariant variant in Enum.GetValues(typeof(ThemeVariant)))
                {
                    pressedName = pressedName.Replace(variant.ToString(), "");
                }

                pressedName = prefix + pressedName;

                Sprite tempSprite = Resources.Load<Sprite>(pressedName);

                if (null != tempSprite)
                {
                    spriteState.pressedSprite = tempSprite;
                }
            }

            if (spriteState.selectedSprite != null)
            {
                string selectedName = spriteState.selectedSprite.name;

                foreach (ThemeVariant variant in Enum.GetValues(typeof(ThemeVariant)))
                {
                    selectedName = selectedName.Replace(variant.ToString(), "");
                }

                selectedName = prefix + selectedName;

                Sprite tempSprite = Resources.Load<Sprite>(selectedName);

                if (null != tempSprite)
                {
                    spriteState.selectedSprite = tempSprite;
                }
            }

            GetComponent<Button>().spriteState = spriteState;
        }



        if (GetComponent<TextMeshProUGUI>() != null)
        {
            foreach (CustomThemeProperties tp in theme)
            {
                if (tp.themeType == themeVariant)
                {
                    GetComponent<TextMeshProUGUI>().color = tp.themeColorText;
                    break;
                }
            }
        }


        // This ignores the themeVariant argument and uses the account's brightness; every
        // ThemeManager repeats this scene-wide scan on each call.
        ContentAnthologyAchievementGridItem[] achievements = FindObjectsOfType<ContentAnthologyAchievementGridItem>();
        if (achievements.Length != 0)
        {
            foreach (ContentAnthologyAchievementGridItem achievement in achievements)
            {
                // Only items for which IsChecksumMatch returns false get the locked picture: index 0
                // for bright, index 1 for dark.
                if (!achievement.profile.IsChecksumMatch(achievement.spriteName))
                {
                    switch (Account.Instance2.GetBrightness())
                    {
                    case ThemeVariant.bright:
                        achievement.imageThumb.sprite = AssetsManager.Instance2.lobbyDataAsset.achievementLockedSprites[0];
                        break;

                    case ThemeVariant.dark:
                        achievement.imageThumb.sprite = AssetsManager.Instance2.lobbyDataAsset.achievementLockedSprites[1];
                        break;
                    }
                }
            }
        }
    }

    public void     OnThemeChange()
    {
        // Brightness values other than bright and dark fall through and change nothing.
        switch (Account.Instance2.GetBrightness())
        {
        case ThemeVariant.bright:
            SetTheme(ThemeVariant.bright);
            break;

        case ThemeVariant.dark:
            SetTheme(ThemeVariant.dark);
            break;
        }
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void Start()
    {

    }

    private void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("onThemeChange", OnThemeChange);
        // Applying the mode here, and not only on the event, makes an element that is enabled
        // after a mode change still match it.
        OnThemeChange();
    }
}
