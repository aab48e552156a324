/*
 * Fills one list row with data handed in by the page and sends the row's taps back to that page.
 * SetContent stores the page and the slot index, sets the ribbon sprite, name and story text, and
 * places the name pill. It then calls SetApplied, which sets the check, the x and whether the
 * button can be tapped. OnApplyClick works only after SetContent has stored the page.
 * SetTappableWhileApplied must run after SetApplied, because every SetApplied call resets the
 * button's interactable state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/**
 * C# script to hold controller references for a theme list item/button in ContentProfileThemesPage.
 *
 * Index List
 *
 *    ~ MonoBehaviours
 *          OnDestroy()
 *
 *    ~ Custom methods
 *          SetContent( ContentProfileThemesPage, int, int, Sprite, string, string, bool )
 *          SetApplied( bool )
 *          SetTappableWhileApplied()
 *          OnApplyClick()
 *
 *    ~ Properties
 *          themeIndex
 *          displayNumber
 *          ribbonImage
 *          nameText
 *          namePillRect
 *          storyText
 *          rowButton
 *          checkedImage
 *          uncheckedImage
 */
public class ContentProfileThemeItem : MonoBehaviour
{
    // When a story block is present, shift the ribbon name pill up so it clears the paragraph above.
    // Only the name ribbon (namePillRect) moves; the paragraph copy at the bottom is untouched.
    public const float NAME_BLOCK_RAISE = 12f;

    // Inspector-assigned panel elements
    public Image ribbonImage;
    public TextMeshProUGUI nameText;
    // The ribbon name-pill RectTransform, so we can shift it up when a story block is present.
    public RectTransform namePillRect;
    public TextMeshProUGUI storyText;
    public Button rowButton;
    public Image checkedImage;
    public Image uncheckedImage;


    // Public Properties
    [HideInInspector]
    public int themeIndex = -1,     // data index: the content-profile slot this row points at
               displayNumber = 0;   // display number of the row in the list


    // Local memory
    private ContentProfileThemesPage page;

    /// <summary>
    /// Drops the sprite and page references when the row is destroyed, so the row holds neither of
    /// them afterward.
    /// </summary>
    private void OnDestroy()
    {
        if ( null != ribbonImage ) {
            ribbonImage.sprite = null;
        }
        page = null;
    }


    /**
     * OnApplyClick()
     * Event handler for taps on the row.
     *
     * Asks the page to apply the content profile this row points at.
     */
    public void OnApplyClick()
    {
        // A row that SetContent never populated has no page. Its tap is logged and ignored.
        if (null == page)
        {
            GameUtils.LogDebugIfEnabled("ContentProfileThemeItem.OnApplyClick(): no page, the row was not populated");
            return;
        }

        // Passes the data slot (themeIndex), not the visible displayNumber, so the page looks up
        // the profile by its data index.
        page.OnRibbonApplyClick(themeIndex);
    }   // OnApplyClick()

    /**
     * SetContent()
     * This method is used to update the content of a
     * theme list item/button with the specified data.
     *
     * If the theme has been applied already, then the
     * theme item will display the check image.
     */
    public void SetContent(
        ContentProfileThemesPage page,
        int themeIndex,
        int displayNumber,
        Sprite ribbonSprite,
        string nameStr,
        string storyStr,
        bool isThemeApplied)
    {
        // Pointer to the controller page.
        this.page = page;
        
        // Index into the list of themes.
        // If we want to apply the theme, then this is the index
        // where we can find the theme to apply.
        this.themeIndex = themeIndex;

        this.displayNumber = displayNumber;

        // Image object where we display the theme's preview image
        if ( ribbonImage != null ) {
            // The image is always enabled. Visibility is handled by the colour below, so a null
            // sprite draws fully transparent instead of as a blank square.
            ribbonImage.sprite = ribbonSprite;      // Set the preview image
            ribbonImage.enabled = true;             // Display the image in the UI

            // If the sprite is valid, just display it.
            // Otherwise, hide it because it will be an empty little square
            // in the UI which may be confusing to the user.
            if (ribbonSprite != null)
                ribbonImage.color = Color.white;
            else
                ribbonImage.color = Color.clear;
        }

        // Display the theme name
        if ( nameText != null ) {
            nameText.SetText( nameStr );      // Theme's name -- for display in the UI
            nameText.text = nameStr;
        }
        
        // Stays false when storyText is unassigned, which also keeps the name pill at its
        // baseline.
        bool hasStory = false;
        if ( storyText != null ) {
            storyText.SetText( storyStr );
            storyText.text = storyStr;
            // storyStr must be non-null whenever storyText is assigned, because Length is read
            // directly. An empty string hides the paragraph box.
            hasStory = storyStr.Length > 0;
            storyText.gameObject.SetActive(hasStory);     // hide paragraph box only when no paragraph was given
        }
        
        // If there is a paragraph block, lift the name-text-block to make room
        if (namePillRect != null)
        {
            // Only y is rewritten, so the pill keeps its inspector x position. With a story, y
            // becomes 12. Without one, y becomes 0.
            Vector2 pill = namePillRect.anchoredPosition;
            if (hasStory) //insert paragraph, move pill up
                pill.y = NAME_BLOCK_RAISE; //lifted up to clear the paragraph above
            else pill.y = 0f; //no paragraph, return to baseline
            namePillRect.anchoredPosition = pill;
        }

        // Runs last, after the texts and layout are set, so a repopulated row also refreshes its
        // applied state and interactable state.
        SetApplied(isThemeApplied);
    }   // SetContent()

    /**
     * SetApplied()
     * Shows the check when the theme is applied, the x otherwise,
     * and lets the row be tapped only while it is not applied.
     */
    public void SetApplied(bool isThemeApplied)
    {
        // Display the check
        //  -- or --
        // Display the x
        const bool applied = true;
        if ( null != checkedImage ) {       checkedImage.enabled = isThemeApplied; }
        // Because applied is the constant true, this reads as !isThemeApplied. For example, an
        // applied row (true) hides the x, and an unapplied row (false) shows it.
        if ( null != uncheckedImage ) {     uncheckedImage.enabled = isThemeApplied != applied; }
        // An applied row cannot be tapped, which keeps it from re-applying its own profile. An
        // unapplied row can be tapped.
        if ( null != rowButton ) {          rowButton.interactable = isThemeApplied != applied; }
    }   // SetApplied()

    /**
     * SetTappableWhileApplied()
     * Makes the row button tappable again, even when the theme is applied.
     */
    public void SetTappableWhileApplied()
    {
        if ( null != rowButton ) {
            // Lasts only until the next SetApplied or SetContent call, which sets interactable
            // back to false for an applied row.
            rowButton.interactable = true;
        }
    }   // SetTappableWhileApplied()

}   // class ContentProfileThemeItem
