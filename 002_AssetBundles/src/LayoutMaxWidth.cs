/*
 * Caps this object's width at maxWidth, using the sibling layout group's preferred width (cached
 * on enable) when it is smaller.
 */
using UnityEngine;
using UnityEngine.UI;
 
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class LayoutMaxWidth : MonoBehaviour, ILayoutSelfController
{
    RectTransform _rectTransform;
    HorizontalOrVerticalLayoutGroup _layoutGroup;
 
    public float maxWidth = 500;
 
    #region Horizontal
    public void SetLayoutHorizontal()
    {
        if (_layoutGroup == null) return;
 
        // A preferred width of 650 with the default cap gives 500; 300 stays 300.
        var width = Mathf.Min(_layoutGroup.preferredWidth, maxWidth);
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }
 
    #endregion
 
    #region Vertical
    public void SetLayoutVertical()
    {
    }
    #endregion

    void OnEnable()
    {
        _rectTransform = GetComponent<RectTransform>();
        // Null without a sibling layout group, which disables resizing.
        _layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
    }
}
