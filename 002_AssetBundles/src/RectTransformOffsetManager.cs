/*
 * Keeps a running x/y offset for the attached RectTransform and always passes LayoutHelper.Move
 * only the change, whether callers add a delta or set an absolute offset.
 */
using UnityEngine;

public class RectTransformOffsetManager : MonoBehaviour
{
    private RectTransform rectTransform;
    private float touchpadX;
    private float touchpadY;
    private void Start() { }
    private void Awake() { rectTransform = gameObject.GetComponent<RectTransform>(); }
    public void AddOffset(float x, float y) { touchpadX += x; touchpadY += y; LayoutHelper.Move(rectTransform, x, y); }
    /// <summary>
    /// Moves by the difference from the stored offset: stored 10, target 25 passes 15.
    /// </summary>
    public void SetOffset(float x, float y) { float num = x - touchpadX; float num2 = y - touchpadY; touchpadX = x; touchpadY = y; LayoutHelper.Move(rectTransform, num, num2); }
}
