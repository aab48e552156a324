/*
 * Fills one catalogue card from cover data. SetCover stores the group id and count, shows or hides
 * the icon, lays the art rect over the sibling thumbnail, then writes the texts and the banner
 * pattern. Text fitting measures strings with TextMeshPro and steps the font size down one point
 * at a time from a base size captured on first use. It stops once every word fits the available
 * width and wrapped text stays within a line limit, or once the minimum scale is reached. The
 * available width is read from the art rect, so the art must be fitted before any text is set, and
 * SetCover keeps that order. Each step catches and logs its own exceptions, so one failing part
 * does not stop the others.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoverCardItem : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI tagText;
    public TextMeshProUGUI countText;
    public RectTransform artRect;
    public Image pattern;

    /// <summary>
    /// Zero means not yet captured. The first SetCoverTexts call records the label's starting font
    /// size, so later calls shrink from that size rather than from one already reduced.
    /// </summary>
    private float nameBaseFontSize = 0;
    private float tagBaseFontSize = 0;

    // Font size tuning
    private const float NameMinScale = 0.6f;   // smallest name size relative to its base size
    private const float TagMinScale = 0.7f;    // smallest tag size relative to its base size
    private const int  MaxNameLines = 3;       // line limit when the name wraps
    private const int  MaxTagLines = 3;        // line limit when the tag wraps
    /// <summary>
    /// Used as both width and height in GetPreferredValues so that the measured size is not limited
    /// by any bound.
    /// </summary>
    private const float MeasureExtent = 100000f; // unbounded extent for text measurement
    /// <summary>
    /// A negative value hides the count label. SetCoverTexts called on its own shows whatever count
    /// SetCover stored last.
    /// </summary>
    private int count = -1; // optional count
    /// <summary>
    /// Stays -1 until SetCover runs, and GetGroupIndex returns it as is.
    /// </summary>
    private int groupId = -1; // The group ID of this item

    /// <summary>
    /// Public setter for texts only
    /// </summary>
    /// <param name="coverName">Name text</param>
    /// <param name="caption">Tag/description text</param>
    public void SetCoverTexts(string coverName, string caption)
    {
        // COUNT TEXT (optional; shows count when available)
        try
        {
            if (null != countText)
            {
                countText.overflowMode = TextOverflowModes.Overflow;
                // A count of zero is still shown as "0"; only negative values hide the label.
                if (count >= 0)
                {
                    countText.text = count.ToString();
                    countText.gameObject.SetActive(true);
                }
                else
                {
                    countText.text = "";
                    countText.gameObject.SetActive(false);
                }
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // NAME TEXT
        try
        {
            if (null != nameText)
            {
                if (0f == nameBaseFontSize) { nameBaseFontSize = nameText.fontSize; }

                string s = (null != coverName) ? coverName : "";
                // A single token is a non-empty trimmed name with no space or hyphen, such as
                // "Moonfall". Wrapping is turned off for it, so only its width drives shrinking,
                // while a name such as "Sun-Kissed Shore" may wrap.
                bool isSingleToken = (s.Trim().Length > 0 && !s.Trim().Contains(" ") && !s.Trim().Contains("-"));

                nameText.overflowMode          = TextOverflowModes.Overflow;
                nameText.enableAutoSizing      = false;
                // Wrapping must be set before FitFontSize, because the line-count check there runs
                // only when the label wraps.
                nameText.enableWordWrapping    = !isSingleToken;
                nameText.fontSize              = FitFontSize(nameText, s, nameBaseFontSize, NameMinScale, MaxNameLines, GetAvailableWidth());
                nameText.text                  = s;
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // TAG TEXT
        try
        {
            if (null != tagText)
            {
                tagText.overflowMode = TextOverflowModes.Overflow;
                if (0f == tagBaseFontSize) { tagBaseFontSize = tagText.fontSize; }
                string s = (null != caption) ? caption : "";
                tagText.enableAutoSizing      = false;
                // The tag always wraps, so both the word-width check and the line-limit check
                // apply to it.
                tagText.enableWordWrapping    = true;
                tagText.fontSize              = FitFontSize(tagText, s, tagBaseFontSize, TagMinScale, MaxTagLines, GetAvailableWidth());
                tagText.text                  = s;
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Public setter to set cover data, including group id
    /// </summary>
    /// <param name="newGroupId">Group ID</param>
    /// <param name="coverName">Cover name</param>
    /// <param name="caption">Caption text</param>
    /// <param name="newCount">Count</param>
    /// <param name="art">Artwork sprite</param>
    /// <param name="patternSprite">Banner pattern sprite</param>
    public void SetCover(int newGroupId, string coverName, string caption, int newCount, Sprite art, Sprite patternSprite)
    {
        try
        {
            groupId = newGroupId;
            count = newCount;

            // With no art the icon is disabled instead of keeping its previous sprite.
            if (null != icon) { if (null != art) { icon.sprite = art; icon.enabled = true; } else { icon.enabled = false; } }

            // Must run before SetCoverTexts, because GetAvailableWidth reads artRect's width,
            // which this call sets.
            FitArtToThumbnail();
            SetCoverTexts(coverName, caption);
            SetPattern(patternSprite);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void SetPattern(Sprite patternSprite)
    {
        try
        {
            if (null == pattern) { return; }

            pattern.sprite = patternSprite;
            // A null sprite hides the pattern object rather than showing an empty image.
            pattern.gameObject.SetActive(null != patternSprite);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    // Shrink TMP to fit: every word on one line and at most maxLines lines when wrapping
    private float FitFontSize(TextMeshProUGUI label, string text, float baseSize, float minScale,
                              int maxLines, float width)
    {
        float size = baseSize;
        try
        {
            // Empty text, a non-positive width (GetAvailableWidth returns 0 when it has nothing to
            // measure) or an uncaptured base size all return the base size untouched.
            if (null == label || null == text || text.Trim().Length == 0 ||
                width <= 0f || baseSize <= 0f) { return baseSize; }

            // For example, a base of 30 with scale 0.6 gives a floor of 18, so at most the sizes
            // 30 down to 18 are tried.
            float minSize = baseSize * minScale;

            // "Sun-Kissed Shore" becomes "Sun-", "Kissed" and "Shore". Runs of spaces yield empty
            // entries, which the loop skips.
            string[] words = text.Replace("-", "- ").Split(' '); // break at spaces and after hyphens

            while (true)
            {
                // The label itself takes each candidate size because GetPreferredValues measures
                // at the label's current size. It is left at the returned size.
                label.fontSize = size;

                bool fits = true;
                for (int l = 0; l < words.Length; l++)
                {
                    if (words[l].Length > 0)
                    {
                        var wordSize = label.GetPreferredValues(words[l], MeasureExtent, MeasureExtent);
                        if (wordSize.x > width) { fits = false; break; }
                    }
                }

                if (fits && maxLines > 0 && label.enableWordWrapping)
                {
                    // "Xg" is measured to get the height of one line, including ascender and
                    // descender.
                    float lineHeight = label.GetPreferredValues("Xg", MeasureExtent, MeasureExtent).y;
                    var full = label.GetPreferredValues(text, width, MeasureExtent);
                    // With a line height of 40 and three lines, text up to 121 high passes. The
                    // extra 1 absorbs rounding.
                    if (full.y > (lineHeight * maxLines) + 1f) { fits = false; }
                }

                if (fits) { return size; }
                // Taking another point off would go below the floor, so the current size is
                // returned even if it still overflows. From the example above, 18 is returned
                // because 17 is under 18.
                if (size - 1f < minSize) { return size; }
                size -= 1f;
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return size;
    }

    private float GetAvailableWidth()
    {
        try
        {
            if (null != artRect && null != nameText)
            {
                var edge = nameText.transform.parent as RectTransform;
                // When the name's parent sits directly under artRect, the width is artRect's width
                // plus the parent's sizeDelta.x. For example, art 200 wide with sizeDelta.x of -20
                // gives 180. For a parent stretched across artRect this equals the parent's own
                // width. Otherwise the name label's own rect width is used.
                if (null != edge && edge.parent == artRect)
                {
                    float rect = artRect.rect.width + edge.sizeDelta.x;
                    if (rect > 0)
                    {
                        return rect;
                    }
                }
            }

            // fallback to rect
            if (null != nameText) { return nameText.rectTransform.rect.width; }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return 0f;
    }

    private void FitArtToThumbnail()
    {
        try
        {
            // SCALE COVER ART TO THUMBNAIL RECT
            // Get parent rect
            if (null == artRect || null == transform.parent) { return; }

            ThumbnailItem thumbnailItem = null;
            // The search also covers this card itself among the parent's children, and the first
            // ThumbnailItem found wins.
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                thumbnailItem = transform.parent.GetChild(i).GetComponent<ThumbnailItem>();
                if (null != thumbnailItem) { break; }
            }
            if (null == thumbnailItem || null == thumbnailItem.thumbnail) { return; }

            // Get rect transforms
            RectTransform selfRect = GetComponent<RectTransform>();

            RectTransform thumbnailItemRect = thumbnailItem.GetComponent<RectTransform>();
            RectTransform parentRect = transform.parent as RectTransform;

            // Get world / absolute corners
            Vector3[] corners = new Vector3[4];
            // Unity returns corners in the order bottom-left, top-left, top-right, bottom-right,
            // so index 0 and index 2 are opposite corners. All points are converted into the
            // parent's space so the three rects can be compared in the same coordinates.
            thumbnailItem.thumbnail.rectTransform.GetWorldCorners(corners);

            // Convert to parent coords
            Vector3 thumbBottomLeft = parentRect.InverseTransformPoint(corners[0]);
            Vector3 thumbTopRight = parentRect.InverseTransformPoint(corners[2]);
            thumbnailItemRect.GetWorldCorners(corners);
            Vector3 itemBottomLeft = parentRect.InverseTransformPoint(corners[0]);

            selfRect.GetWorldCorners(corners);
            Vector3 selfTopRight = parentRect.InverseTransformPoint(corners[2]);

            // Calculate
            float left = thumbBottomLeft.x - itemBottomLeft.x;
            // Left is the thumbnail's inset from its ThumbnailItem's left edge. Top is how far
            // below this card's top edge the thumbnail begins. For example, a card top at 100 and
            // a thumbnail top at 80 give a top of 20.
            float top = selfTopRight.y - thumbTopRight.y;

            float width = thumbTopRight.x - thumbBottomLeft.x;
            float height = thumbTopRight.y - thumbBottomLeft.y;

            // Set rect transform properties
            artRect.anchorMin = new Vector2(0f, 1f);
            // With both anchors and the pivot at the top-left, anchoredPosition is a plain offset
            // from that corner. Because the anchors meet, sizeDelta becomes the absolute size,
            // matching the thumbnail exactly.
            artRect.anchorMax = new Vector2(0f, 1f);
            artRect.pivot = new Vector2(0, 1);

            artRect.anchoredPosition = new Vector2(left, -top);
            artRect.sizeDelta = new Vector2(width, height);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Public getter for group id
    /// </summary>
    /// <returns>This item's group id</returns>
    public int GetGroupIndex()
    {
        return groupId;
    }
}
