/*
 * Fills a note's title, body and icon, then animates it with DOTween on its CanvasGroup and
 * RectTransform. Awake hides it, OnEnable fades it in while sliding it up, and either disappear
 * method fades it out while sliding further up and sets the flag IsDisappearing reports.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryNoteManager : MonoBehaviour
{
	public TextMeshProUGUI titleText;

	public TextMeshProUGUI bodyText;

	public const float fadeInTime = 0.4f;

	public const float fadeOutTime = 0.5f;

	public const float translationAmountY = 20f;

	public Image icon;

	private CanvasGroup cgroup;

	private RectTransform rtransform;

	private bool isDisappearing;

	private void OnDestroy()
	{
		if (null != this.cgroup)
		{
			// Completing the fade snaps alpha to its end value, while the slide tween below just
			// stops in place.
			ShortcutExtensions.DOKill(this.cgroup, true);
		}
		ShortcutExtensions.DOKill(this.rtransform, false);
	}

	private void Awake()
	{
		this.cgroup = base.gameObject.GetComponent<CanvasGroup>();
		this.rtransform = base.gameObject.GetComponent<RectTransform>();
		if (null != this.cgroup)
		{
			// Starting at alpha 0 makes the fade started by OnEnable run from fully transparent.
			this.cgroup.alpha = 0f;
		}
	}

	private void OnEnable()
	{
		this.FadeInAnimation();
	}

	public void Initialize(string title, string body, string iconName)
	{
		if (title == null || title.Length == 0)
		{
			this.titleText.SetText(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), true);
		}
		else
		{
			this.titleText.SetText(title, true);
		}
		if (body == null || body.Length == 0)
		{
			this.bodyText.SetText("", true);
		}
		else
		{
			string text = body;
			// If resolving variables throws, the error is logged and the raw body is shown
			// instead.
			try
			{
				text = StoryVariables.ResolvePercentVariables(body);
			}
			catch (Exception exception)
			{
				GameUtils.LogException3(exception);
			}
			this.bodyText.SetText(text, true);
		}
		if (iconName.Length > 0 && null != this.icon)
		{
			this.icon.sprite = AssetLookup.GetAchievementSprite2(iconName);
		}
	}

	private void FadeInAnimation()
	{
		if (null != this.cgroup)
		{
			ShortcutExtensions46.DOFade(this.cgroup, 1f, 0.4f);
		}
		// Moves 20 units up from the current position, so a note at y 100 ends at 120 after 0.4 s.
		TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions46.DOAnchorPos(this.rtransform, this.rtransform.anchoredPosition + new Vector2(0f, 20f), 0.4f, false), Ease.OutQuad);
	}

	public void DisappearAnimation()
	{
		this.isDisappearing = true;
		if (null != this.cgroup)
		{
			ShortcutExtensions46.DOFade(this.cgroup, 0f, fadeOutTime);
		}
		// Continues upward, so a note at y 120 ends at 140 as it fades over 0.5 s.
		TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions46.DOAnchorPos(this.rtransform, this.rtransform.anchoredPosition + new Vector2(0f, translationAmountY), fadeOutTime, false), Ease.InQuad);
	}

	public void DisappearAnimationLong()
	{
		this.isDisappearing = true;
		if (null != this.cgroup)
		{
			ShortcutExtensions46.DOFade(this.cgroup, 0f, 1f);
		}
		// Rises 60 units and shrinks to 0.7 scale over 1 s, both at a constant rate.
		TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions46.DOAnchorPos(this.rtransform, this.rtransform.anchoredPosition + new Vector2(0f, 60f), 1f, false), Ease.Linear);
		TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions.DOScale(this.rtransform, 0.7f, 1f), Ease.Linear);
	}

	public bool IsDisappearing()
	{
		return this.isDisappearing;
	}
}
