/*
 * Slides and fades a UI panel in every time it is enabled, and slides and fades it out when
 * hidden. Awake records the panel's anchored position as its rest point, and both animations are
 * placed relative to that point plus positionOffset. Show starts the panel displaced and tweens it
 * back while alpha rises to 1. Hide slides it away while alpha falls to 0, then optionally
 * dispatches a stored event and deactivates the object.
 */
using DG.Tweening;
using UnityEngine;

public class AnimatedPopupManager : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	private RectTransform rectTransform;

	/// <summary>
	/// Added to the recorded rest point in both animations, so a change takes effect from the next
	/// show or hide.
	/// </summary>
	private Vector2 positionOffset = Vector2.zero;

	private const float ShowAnimationTime = 0.75f;

	private const float HideAnimationTime = 0.35f;

	private Vector2 originalPosition;

	/// <summary>
	/// When true, the X offsets move the panel vertically and the Y offsets move it horizontally.
	/// </summary>
	private bool swapAxes;

	private float eventValue;

	public float showAnimationOffsetX = -90f;

	public float hideAnimationOffsetX = -60f;

	public float showAnimationOffsetY = -90f;

	public float hideAnimationOffsetY = -60f;

	private int verticalDirection = 1;

	private int horizontalDirection = 1;

	private string eventName = "";

	public void SetPositionOffset(float x, float y)
	{
		positionOffset = new Vector2(x, y);
	}

	/// <summary>
	/// Multiplying by -1 mirrors the direction, so calling this twice restores the original.
	/// </summary>
	public void FlipHorizontalAnimatedPopupManagerAnimationsScale()
	{
		horizontalDirection *= -1;
	}

	public void FlipVerticalAnimatedPopupManagerAnimationsScale()
	{
		verticalDirection *= -1;
	}

	public void SetAnimationProperties(int horizontal, int vertical, bool swap)
	{
		horizontalDirection = horizontal;
		verticalDirection = vertical;
		swapAxes = swap;
	}

	private float GetAlpha()
	{
		return canvasGroup.alpha;
	}

	private void SetAlpha(float alpha)
	{
		canvasGroup.alpha = alpha;
	}

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		rectTransform = GetComponent<RectTransform>();
		// Awake runs before the first OnEnable, so the rest point is captured before any slide has
		// moved the panel.
		originalPosition = rectTransform.anchoredPosition;
	}

	public void Hide()
	{
		rectTransform.DOComplete();
		if (!swapAxes)
		{
			// Snapping to the rest point makes every hide start from the same place, even if the
			// show slide had not finished.
			rectTransform.anchoredPosition = originalPosition + positionOffset;
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(-hideAnimationOffsetX * horizontalDirection, -hideAnimationOffsetY * verticalDirection), HideAnimationTime, true).SetEase(Ease.InCubic).OnComplete(OnHideComplete);
		}
		else
		{
			rectTransform.anchoredPosition = originalPosition + positionOffset;
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(-hideAnimationOffsetY * verticalDirection, -hideAnimationOffsetX * horizontalDirection), HideAnimationTime, true).SetEase(Ease.InCubic).OnComplete(OnHideComplete);
		}
		canvasGroup.DOComplete(withCallbacks: false);
		canvasGroup.alpha = 1f;
		DOTween.To(GetAlpha, SetAlpha, 0f, HideAnimationTime).SetEase(Ease.InCubic);
	}

	public void HideAndDispatchEvent(string message, float value = 0f)
	{
		eventName = message;
		eventValue = value;
		Hide();
	}

	public float GetHideAnimationTime()
	{
		return HideAnimationTime;
	}

	/// <summary>
	/// Shows the popup with the slide and fade-in (replays them when it is already shown).
	/// </summary>
	public void ShowAnimated()
	{
		if (gameObject.activeSelf)
		{
			PlayShowAnimation();
			return;
		}
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the popup at its rest point, fully opaque, without the show animation.
	/// </summary>
	public void ShowInstant()
	{
		ShowAnimated();
		rectTransform.DOComplete(withCallbacks: false);
		canvasGroup.DOComplete(withCallbacks: false);
		rectTransform.anchoredPosition = originalPosition + positionOffset;
		canvasGroup.alpha = 1f;
	}

	public void Close()
	{
		Hide();
	}

	private void OnDisable()
	{
		if (AppManager.isQuitting)
		{
			return;
		}
		rectTransform.DOComplete(withCallbacks: false);
		canvasGroup.DOComplete(withCallbacks: false);
	}

	private void PlayShowAnimation()
	{
		if (!swapAxes)
		{
			// With showAnimationOffsetX -90 and horizontalDirection 1, the panel starts 90 units
			// right of the rest point, and the tween moves it 90 units left back onto it.
			rectTransform.anchoredPosition = originalPosition + positionOffset + new Vector2(-showAnimationOffsetX * horizontalDirection, -showAnimationOffsetY * verticalDirection);
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(showAnimationOffsetX * horizontalDirection, showAnimationOffsetY * verticalDirection), ShowAnimationTime, true).SetEase(Ease.OutCubic);
		}
		else
		{
			rectTransform.anchoredPosition = originalPosition + positionOffset + new Vector2(-showAnimationOffsetY * verticalDirection, -showAnimationOffsetX * horizontalDirection);
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(showAnimationOffsetY * verticalDirection, showAnimationOffsetX * horizontalDirection), ShowAnimationTime, true).SetEase(Ease.OutCubic);
		}
		canvasGroup.alpha = 0f;
		DOTween.To(GetAlpha, SetAlpha, 1f, ShowAnimationTime).SetEase(Ease.OutCubic).SetTarget(canvasGroup);
	}

	private void OnEnable()
	{
		PlayShowAnimation();
	}

	private void OnHideComplete()
	{
		// The name is cleared after dispatch, so a later plain Hide sends no event.
		if (eventName.Length > 0)
		{
			EventDispatcher.Instance.Dispatch(eventName, eventValue);
			eventName = "";
		}
		gameObject.SetActive(false);
	}
}
