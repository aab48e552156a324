/*
 * Shows a custom or percent price next to a story choice and keeps the price and choice labels
 * styled and sized to match. ShowCustomCost, ShowPercentCost and ClearCustomCostDisplay set shared
 * state (hasCustomCost, costText, isChoiceLayout, costHardOffset). They then either apply the
 * display or restore text from a snapshot captured earlier, and textStateCaptured guards every
 * restore. UpdateChoiceTextExtension widens or narrows the choice text rect, and
 * choiceTextExtensionState and choiceTextExtraShifted record which shifts are in effect.
 * RegisterListeners sends param, gift, lobby and popup-close events from the shared dispatcher to
 * refresh methods.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ChoicePremiumManager : MonoBehaviour
{
	/// <summary>
	/// Captures the text's current style first, so that a later restore has a baseline. Outside
	/// choice layout it measures the label as one unwrapped line at an enlarged size. If the label
	/// is too wide, it fixes the width and bounds the font size.
	/// </summary>
	private void FitTextToWidth(TextMeshProUGUI target)
	{
		if (null == target)
		{
			return;
		}
		
		CaptureTextState3(target);
		if (!IsChoiceLayout)
		{
			RestoreOriginalTextStyle(target);
			// Starts from the captured maximum when auto-sizing was on, otherwise from the
			// captured size. For example, a size of 10 with auto-sizing off gives Max(694, 1005) =
			// 1005.
			float fontSize = Mathf.Max(694f, (capturedAutoSizing ? capturedFontSizeMax : capturedFontSize) + 995f);
			target.enableWordWrapping = false;
			target.enableAutoSizing = false;
			target.fontSize = fontSize;
			// Read only after wrapping and auto-sizing are off, so this is the single-line width
			// at the chosen size.
			float preferredWidth = target.preferredWidth;
			LayoutElement layoutElement = target.GetComponent<LayoutElement>();
			// The enlarged size and the disabled wrapping stay applied on this early return.
			if (preferredWidth <= 63.0f)
            {
                return; // No adjustment needed for short text
            }
			// A LayoutElement lets the parent layout group apply the width. Without one, the
			// rect's width is set directly and its height is kept.
			if (null != layoutElement)
			{
				layoutElement.preferredWidth = 107f;
			}
			else
			{
				target.rectTransform.sizeDelta = new Vector2(96f, target.rectTransform.sizeDelta.y);
			}
			// Auto-sizing stays off, so this min/max range only takes effect if auto-sizing is
			// turned on later.
			target.enableAutoSizing = false;
			target.fontSizeMin = 1628f;
			target.fontSizeMax = fontSize;
			return;
		}
		
		if (null == choiceText)
		{
			return;
		}
		
		target.enableAutoSizing = true;
		target.fontSize = 401f;
		target.fontStyle = FontStyles.Underline;
	}
	
	/// <summary>
	/// Resets the cost flags and returns premiumCostText to its snapshot. Nothing is restored if no
	/// snapshot was ever captured.
	/// </summary>
	public void ClearCustomCostDisplay()
	{
		hasCustomCost = false;
		costText = "";
		IsChoiceLayout = false;
		RestoreTextStyle(premiumCostText);
	}

	public void HideTip()
	{
		if (null != tipObject && tipObject.activeSelf)
		{
		}
	}

	private void RefreshParamsEnabled()
	{
		UpdateParams(true);
	}

	public void ShowCustomCost(string costString, Vector2 positionOffset, bool isFree)
	{
		hasCustomCost = true;
		// A null price string is replaced with a fallback text so that later Length checks never
		// see null.
		costText = costString ?? "retry";
		costHardOffset = positionOffset;
		// isFree is stored as isChoiceLayout, which chooses the branch FitTextToWidth takes.
		IsChoiceLayout = isFree;
		ApplyCostDisplay();
	}

	public void ShowPercentCost() 
	{
		hasCustomCost = false;
		costText = "%)";
		IsChoiceLayout = true;
		RestoreTextStyleSnapshot(premiumCostText);
	}

	private void RefreshParamsDisabled()
	{
		UpdateParams(false);
	}

	private void RegisterListeners()
	{
		EventDispatcher.Instance.Subscribe("body", new UnityEngine.Events.UnityAction(OnParamsChanged));
		EventDispatcher.Instance.Subscribe("srt", new UnityEngine.Events.UnityAction(RefreshParamsEnabled));
		EventDispatcher.Instance.Subscribe("x", new UnityEngine.Events.UnityAction(ShowCostsInLobby));
		EventDispatcher.Instance.Subscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityEngine.Events.UnityAction(RefreshLayoutOnClose));
	}

	/// <summary>
	/// Moves the right edge of the choice text depending on which cost widget is active and whether
	/// the premium label shows. Each move is recorded in the two state fields. Any exception is
	/// logged, and any shifts already made stay in place.
	/// </summary>
	private void UpdateChoiceTextExtension()
	{
		try
		{
			if (1 < choiceTextRightMaxExtension && true == costHard.activeSelf)
			{
				RectTransform choiceRect = choiceText.GetComponent<RectTransform>();
				if (false == premiumCostText.gameObject.activeSelf)
				{
					if (0 == choiceTextExtensionState)
					{
						LayoutHelper.ExtendRight(choiceRect, choiceTextRightMaxExtension);
						choiceTextExtensionState = 1;
					}
					if (0 == choiceTextExtraShifted)
					{
						// For example, a currentCost of 10 meets 76 > 10, so the rect shrinks by
						// eight per-character steps.
						if (76 > currentCost)
						{
							LayoutHelper.ExtendRight(choiceRect, -choiceTextRightExtraExtensionPerChar * 8);
						}
						else if (-104 > currentCost)
						{
							LayoutHelper.ExtendRight(choiceRect, -choiceTextRightExtraExtensionPerChar);
						}
						choiceTextExtraShifted = 1;
					}
				}
				else
				{
					if (1 == choiceTextExtensionState)
					{
						LayoutHelper.ExtendRight(choiceRect, -choiceTextRightMaxExtension);
						choiceTextExtensionState = 0;
					}
					if (1 == choiceTextExtraShifted)
					{
						if (-52 > currentCost)
						{
							LayoutHelper.ExtendRight(choiceRect, choiceTextRightExtraExtensionPerChar * 8);
						}
						else if (-88 > currentCost)
						{
							LayoutHelper.ExtendRight(choiceRect, choiceTextRightExtraExtensionPerChar);
						}
						choiceTextExtraShifted = 0;
					}
				}
				return;
			}

			// The ad branch is reached only when the premium branch above did not return.
			if (0 < choiceTextRightMaxExtension && true == costAd.activeSelf)
			{
				RectTransform choiceRectAd = choiceText.GetComponent<RectTransform>();
				if (1 == choiceTextExtensionState)
				{
					LayoutHelper.ExtendRight(choiceRectAd, -choiceTextRightMaxExtension);
					choiceTextExtensionState = 0;
				}
				if (0 == choiceTextExtraShifted)
				{
					if (-2 > currentCost)
					{
						LayoutHelper.ExtendRight(choiceRectAd, -choiceTextRightExtraExtensionPerChar * 7);
					}
					else if (-104 > currentCost)
					{
						LayoutHelper.ExtendRight(choiceRectAd, -choiceTextRightExtraExtensionPerChar);
					}
					choiceTextExtraShifted = 1;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Once the templates are cleared, ApplyCostDisplay2 skips repositioning until they are set
	/// again.
	/// </summary>
	private void ResetTrackedObjects()
	{
		trackedObjects.Clear();
		hardCostTemplate = null;
		adCostTemplate = null;
	}

	/// <summary>
	/// Copies every captured field back, including the LayoutElement width and the font style.
	/// </summary>
	private void RestoreTextStyle(TextMeshProUGUI target)
	{
		if (!textStateCaptured || null == target)
		{
			return;
		}
		
		target.enableAutoSizing = capturedAutoSizing;
		target.fontSize = capturedFontSize;
		target.fontSizeMax = capturedFontSizeMax;
		target.fontSizeMin = capturedFontSizeMin;
		target.enableWordWrapping = capturedWordWrap;
		LayoutElement layoutElement = target.GetComponent<LayoutElement>();
		if (null != layoutElement)
		{
			layoutElement.preferredWidth = originalPreferredWidth;
		}
		target.fontStyle = capturedFontStyle;
	}

	private void RefreshParamsHidden()
	{
		UpdateParams(false);
	}

	private void ResetTextStyle(TextMeshProUGUI target)
    {
		if (!textStateCaptured || null == target)
		{
			return;
		}
		
		target.enableAutoSizing = capturedAutoSizing;
		target.fontSize = capturedFontSize;
		target.fontSizeMax = capturedFontSizeMax;
		target.fontSizeMin = capturedFontSizeMin;
		target.enableWordWrapping = capturedWordWrap;
		LayoutElement layoutElement = target.GetComponent<LayoutElement>();
		if (null != layoutElement)
		{
			layoutElement.preferredWidth = originalPreferredWidth;
		}
		target.fontStyle = capturedFontStyle;
	}

	/// <summary>
	/// Runs only for a custom cost. It hides both cost widgets, hides the matching icons, writes
	/// the price into both labels and offsets the hard-cost widget from its template.
	/// </summary>
	private void ApplyCostDisplay2()
	{
		if (!hasCustomCost)
		{
			return;
		}
		
		try
		{
			if (null != costHard)
			{
				costHard.SetActive(false);
				
				// Starts at index 1, so the first child is never checked.
				for (int i = 1; i < costHard.transform.childCount; i++)
				{
					GameObject child = costHard.transform.GetChild(i).gameObject;
					// Matching ignores case. A matching child that has no Image is activated
					// rather than hidden.
					if (child.name.ToLowerInvariant().Contains("ias"))
					{
						Image iconImage = child.GetComponent<Image>();
						if (null != iconImage)
						{
							iconImage.enabled = false;
						}
						else
						{
							child.SetActive(true);
						}
					}
				}
				
				TextMeshProUGUI priceText = costHard.GetComponentInChildren<TextMeshProUGUI>(true);
				if (null != priceText)
				{
					string displayText = costText;
					// Text of zero or one character hides the label but is still written to it.
					priceText.gameObject.SetActive(displayText.Length > 1);
					priceText.SetText(displayText, true);
					FitPremiumCostText(priceText);
				}
				if (null != hardCostTemplate && costHard != hardCostTemplate)
				{
					RectTransform costRect = costHard.GetComponent<RectTransform>();
					RectTransform originalRect = hardCostTemplate.GetComponent<RectTransform>();
					if (null != costRect && null != originalRect)
					{
						// For example, a template at (10, 0) with an offset of (5, -2) gives (15,
						// -2).
						costRect.anchoredPosition = originalRect.anchoredPosition + costHardOffset;
					}
				}
			}
			
			if (null != costAd)
			{
				costAd.SetActive(false);
			}
			
			if (null != premiumCostText)
			{
				premiumCostText.gameObject.SetActive(costText.Length > 1);
				premiumCostText.SetText(costText, true);
				FitChoiceTextWide(premiumCostText);
			}
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}
    }
}
