/*
 * Shrinks a UI element with a short DOTween scale tween on press and restores it on release,
 * ignoring presses while an attached Selectable is non-interactable. Awake records the base scale,
 * and Start may replace it after a narrow-screen rescale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class AnimationPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Stops repeated presses from shrinking further, and lets release act only after a press that
    /// animated.
    /// </summary>
    private bool isDown = false;
    private RectTransform mRectTransform;

    public float scaleCoefficient = 0.97f;

    /// <summary>
    /// 如果物体关联了Selectable组件，并且选择属性为非交互的话，则不执行任何动画
    /// </summary>
    private Selectable mSelectable;
    /// <summary>
    /// 保存原始缩放值
    /// </summary>
    private float mOriginalValue = 1f;
    /// <summary>
    /// 处理界面窄屏的脚本
    /// </summary>
    private NarrowScreenScaler uiNarrowScreenScaler;

    void Awake()
    {
        this.mRectTransform = gameObject.GetComponent<RectTransform>();

        // 获取界面窄屏自适应的脚本
        if (NarrowScreenScaler.ScreenIsTooNarrow(822))
        {
            this.uiNarrowScreenScaler = gameObject.GetComponent<NarrowScreenScaler>();
        }

        this.mOriginalValue = this.mRectTransform.localScale.x;
        this.mSelectable = gameObject.GetComponent<Selectable>();
    }

    void Start()
    {
        if (NarrowScreenScaler.ScreenIsTooNarrow(822) && null != this.uiNarrowScreenScaler)
        {
            // 方案一：等比例缩小
            Vector3 newScale = NarrowScreenScaler.CalculateNewScaleUtil(this.mRectTransform.localScale, 822, AspectRatioPreset.doNotOverride);
            LayoutHelper.SetLocalScale(this.mRectTransform, newScale.x, newScale.y, newScale.z);
            // Re-records the base after the narrow-screen rescale, so presses start from the new
            // size.
            this.mOriginalValue = this.mRectTransform.localScale.x;
        }
    }

    void OnDestroy() {
		this.mRectTransform.DOKill();	
	}

    /// <summary>
    /// Later presses use this base, but release still divides the current size.
    /// </summary>
    public void SetOriginalScaleCoefficient(float value)
    {
        this.mOriginalValue = value;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (null != this.mSelectable && !this.mSelectable.interactable)
        {
            return;
        }

        if (!this.isDown)
        {
            // Completing the running tween leaves localScale at its end value, which the release
            // math relies on.
            this.mRectTransform.DOKill(true);
            // With defaults the target is 0.97 × 0.97 × 1 = 0.9409 on all axes.
            this.mRectTransform.DOScale(this.scaleCoefficient * 0.97f * this.mOriginalValue, 0.1f);
        }
        this.isDown = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (this.isDown)
        {
            this.mRectTransform.DOKill(true);
            // Undoes the press from the current size: 0.9409 / 0.9409 gives 1.
            this.mRectTransform.DOScale(this.mRectTransform.localScale.x / (this.scaleCoefficient * 0.97f), 0.1f);
        }
        this.isDown = false;
    }
}
