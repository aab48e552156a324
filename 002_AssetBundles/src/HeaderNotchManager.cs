/*
 * Moves a UI header by a screen-dependent offset each time it is enabled, starting from the
 * position captured in Awake.
 */
using UnityEngine;

public class HeaderNotchManager : MonoBehaviour
{
    Vector2 initPosition;
    RectTransform rectTransform;

    public int maxOffset = -26;

    private void OnEnable()
    {
        // Resetting first stops repeated enables from stacking offsets.
        rectTransform.anchoredPosition = initPosition;
        LayoutHelper.RequestAppleDynamicIslandPosition(rectTransform, 0f, PlatformChecks.ClampScreenYRatioC(0f, 1.3f) * maxOffset);
    }

    void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
        initPosition = rectTransform.anchoredPosition;
    }
    void Start()
    {

    }
}
