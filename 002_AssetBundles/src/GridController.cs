/*
 * Lays out the catalogue grid. UpdateGrid reads the main camera's aspect, then ApplyGridLayout
 * sets the GridLayoutGroup's spacing, column count and cell size. On screens narrower than 0.5625
 * it also scales thumbnail parts, and it stores the grid height. GetGridHeight returns the value
 * stored by the last UpdateGrid call.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridController : MonoBehaviour
{
    [HideInInspector]
    public StoryFilter filter;

    public RectTransform filteredItemsPanel;
    public int sideGridSpaceX;
    public float spacingGridX;
    public float spacingGridY;

    /// <summary>
    /// Kept between calls: screens below minAspect reuse the last count, which starts at 2.
    /// </summary>
    private int columnCount = 2;
    private float screenAspect;
    private float gridHeight;
    private readonly float minAspect = 0.74f;
    private readonly float maxAspect = 1.5f;

    public float GetGridHeight ()
    {
        return gridHeight;
    }

    /// <summary>
    /// Multiplies each part's current scale, so repeated calls compound rather than reset. The
    /// optional chip and ring roots are skipped when null.
    /// </summary>
    private void ScaleThumbnail (ThumbnailItem item, float cellWidth)
    {
        float referenceWidth = 373f;
        float scale = cellWidth / referenceWidth;

        item.logo.rectTransform.localScale = item.logo.rectTransform.localScale * scale;
        item.itemTagIcon.rectTransform.localScale = item.itemTagIcon.rectTransform.localScale * scale;
        item.itemRatingIcon.rectTransform.localScale = item.itemRatingIcon.rectTransform.localScale * scale;
        if (null != item.searchChipsRoot) {
            item.searchChipsRoot.transform.localScale = item.searchChipsRoot.transform.localScale * scale;
        }
        if (null != item.searchRingRoot) {
            item.searchRingRoot.transform.localScale = item.searchRingRoot.transform.localScale * scale;
        }
    }

    public void UpdateGrid ()
    {
        screenAspect = Camera.main.aspect;
        ApplyGridLayout();
    }

    private void ApplyGridLayout ()
    {
        GridLayoutGroup grid = filteredItemsPanel.GetComponent<GridLayoutGroup>();
        if (null == grid) {
            return;
        }
        grid.spacing = new Vector2(spacingGridX, spacingGridY);
        // Example: aspect 1.0 gives (1.0 - 0.74) / 0.76 ≈ 0.34, which lerps to 4.03 and truncates
        // to 4 columns. Aspect 1.5 or more gives 6.
        if (screenAspect >= minAspect) {
            float clampedAspect = Mathf.Clamp(screenAspect, minAspect, maxAspect);
            float columns = Mathf.Lerp(3f, 6f, (clampedAspect - minAspect) / (maxAspect - minAspect));
            columnCount = (int)columns;
        }
        float availableWidth = filteredItemsPanel.rect.width - 2 * sideGridSpaceX;
        float totalSpacing = (columnCount - 1) * spacingGridX;
        // Example: a panel 1000 wide with side space 20, spacing 10 and 4 columns gives (960 - 30)
        // / 4 = 232.5.
        float cellWidth = (availableWidth - totalSpacing) / columnCount;
        float extraHeight = 100.48667f;
        float widthToHeightRatio = 0.7177261f;
        float cellHeight = cellWidth / widthToHeightRatio + extraHeight;
        // Cell size is truncated to whole units, while the height sum below uses the unrounded
        // cellHeight.
        grid.cellSize = new Vector2((int)cellWidth, (int)cellHeight);
        float narrowAspect = 0.5625f;
        if (screenAspect < narrowAspect) {
            for (int index = 0; index < filteredItemsPanel.childCount; index++) {
                ThumbnailItem item = filteredItemsPanel.GetChild(index).GetComponent<ThumbnailItem>();
                if (null == item) {
                    continue;
                }
                ScaleThumbnail(item, cellWidth);
            }
        }
        // The row count rounds up, so a partly filled last row still counts as a full row.
        int rows = Mathf.CeilToInt(filteredItemsPanel.childCount / (float)columnCount);
        gridHeight = rows * cellHeight + grid.padding.bottom + grid.spacing.y * (rows - 1);
    }
}
