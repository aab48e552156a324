/*
 * Shows or hides the item's content every frame, after a four-frame delay, by checking whether its
 * world y position, padded by one item height, lies between the top and bottom bounds passed to
 * SetContent.
 */
using UnityEngine;
using UnityEngine.UI;
public class ContentGiftItem : MonoBehaviour
{
    private static float itemHeight;
    public Button showGiftButton;
    [SerializeField]
    private GameObject containerToHide;
    private Vector2 visibleRange;
    private int startFrame;
    private void Update() {
        // Zero means not yet started, so the delay counts from the first Update.
        if (startFrame == 0) {
            startFrame = Time.frameCount;
        }
        if (Time.frameCount - startFrame < 4) {
            return;
        }
        bool visible = IsInVisibleRange();
        containerToHide.SetActive(visible);
    }
    public void SetContent(Vector2 visibleRange) {
        this.visibleRange = visibleRange;
        InitItemHeight();
    }
    private void InitItemHeight() {
        // The height is measured once, by the first item that calls SetContent, and every instance
        // then shares it.
        if (itemHeight != 0f) {
            return;
        }
        Vector3[] corners = new Vector3[4];
        ((RectTransform)transform).GetWorldCorners(corners);
        Vector3 bottomLeft = corners[0];
        itemHeight = corners[1].y - bottomLeft.y;
    }
    private bool IsInVisibleRange() {
        float top = visibleRange.x;
        float bottom = visibleRange.y;
        bool belowTop = transform.position.y - itemHeight < top;
        bool aboveBottom = transform.position.y + itemHeight > bottom;
        return belowTop && aboveBottom;
    }
}
