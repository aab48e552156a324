/*
  This is the asset that contains the "ribbons" for when a player's Public Profile is previewed.
  Each theme has an associated ribbon that is shown for it.
 */

using System.Collections.Generic;
using UnityEngine;

// This is the asset that's used for storing the ribbons for each theme
[CreateAssetMenu(fileName = "assetPublicProfileThemePreview", menuName = "ROMANCE/Create assetPublicProfileThemePreview", order = 1)]
public class AssetPublicProfileThemePreview : ScriptableObject
{
    // A static prefix of the ribbon names
    public const string RIBBON_NAME_PREFIX = "publicprofilethemeribbon";

    /// <summary>
    /// The fallback ribbon name is the prefix followed by "default".
    /// </summary>
    public const string DEFAULT_RIBBON_NAME = RIBBON_NAME_PREFIX + "default";

    // First part index of the bright and of the dark themes
    public const int FIRST_PART_BRIGHT = 0;
    /// <summary>
    /// GetDarkPartOffset returns this for the dark variant, and since PART_NUMBERS_PER_COLOR_THEME
    /// is also 100, the dark block starts right after one full bright block.
    /// </summary>
    public const int FIRST_PART_DARK = 100;

    public const int PART_NUMBERS_PER_COLOR_THEME = 100;

    /// <summary>
    /// Serializable so Unity can store and edit these entries inside the asset's lists.
    /// </summary>
    [System.Serializable]
    public class ThemeEntry
    {
        // The icon
        public Sprite ribbon;

        // The index of a theme
        public int themeIndex = -1;

        // The anthology index if there is anthology logo shown in the ribbon
        public int anthologyIndex = -1;

        // Not all icons are available for censored build, so use this 
        // flag to exclude those from the "palette" list in this build.
        public bool availableInCensoredBuild = true;

    }// ThemeEntry definition

    /// <summary>
    /// Holds ordering only, with no sprite, and is used by GetThemeOrderIndexFromStart.
    /// </summary>
    [System.Serializable]
    public class ThemeOrderEntry
    {
        // The index of a theme
        public int themeIndex = -1;

        // Not all icons are available for censored build, so use this 
        // flag to exclude those from the "palette" list in this build.
        public bool availableInCensoredBuild = true;

    } // ThemeOrderEntry definition

    /// <summary>
    /// Required only when index is a first part, as checked in ValidateRibbonsStrict.
    /// </summary>
    public Sprite defaultRibbon;

    // The theme icons
    public List<ThemeEntry> themes = new List<ThemeEntry>();

    /// <summary>
    /// The default of -1 matches neither first-part constant, so IsFirstPart is false until index
    /// is set.
    /// </summary>
    public int index = -1;

    // A "palette" list of partIndex of themes 
    //  for each swatch pallete in the swatch
    public List<int> colorThemeParts = new List<int>();

    // Order of themes in a swatch. All colors of the palette.
    public List<ThemeOrderEntry> colorThemeOrder = new List<ThemeOrderEntry>();

    // True for the first part of the bright or of the dark themes
    public bool IsFirstPart()
    {
        return index == FIRST_PART_BRIGHT || index == FIRST_PART_DARK;
    }

    // The first part needs the default ribbon, and every theme needs its ribbon
    public bool ValidateRibbonsStrict()
    {
        if (IsFirstPart() && null == defaultRibbon)
        {
            return false;
        }

        // Returns false at the first theme without a ribbon, while an empty themes list passes.
        for (int i = 0; i < themes.Count; i++)
        {
            if (null == themes[i].ribbon)
            {
                return false;
            }
        }

        return true;
    }

    // 1-based position of a theme in the order, skipping themes hidden in the censored build; 0 if not found
    public int GetThemeOrderIndexFromStart(int themeIndex, bool isCensoredBuild)
    {
        int position = 0;

        for (int i = 0; i < colorThemeOrder.Count; i++)
        {
            ThemeOrderEntry entry = colorThemeOrder[i];

            // Hidden entries are not counted. Asking for a hidden theme returns 0, the same result
            // as not found, so with the order [A hidden, B, C], C gives 2 in a censored build and
            // 3 otherwise.
            if (isCensoredBuild && !entry.availableInCensoredBuild)
            {
                if (entry.themeIndex == themeIndex)
                {
                    return 0;
                }
            }
            else
            {
                position++;

                if (entry.themeIndex == themeIndex)
                {
                    return position;
                }
            }
        }

        return 0;
    }

    public static int GetDarkPartOffset(ThemeVariant variant)
    {
        if (ThemeVariant.dark == variant)
        {
            return FIRST_PART_DARK;
        }

        // Any variant other than dark gets the bright offset of 0.
        return FIRST_PART_BRIGHT;
    }
} // AssetPublicProfileThemePreview definition
