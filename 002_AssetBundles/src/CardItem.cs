/*
 * Drives one live-event card: SetContent fills its thumbnail animation, logo placement and title
 * from a content record, wires its buttons, and picks a locked or started state from the event
 * record's secondary countdown. While locked, Update refreshes the countdown labels each frame
 * and, once under one second remains, switches the card to its started layout through
 * UnlockLayout. While started, Update shows the primary countdown until it drops below one second,
 * then swaps to an ended tag. SetContent must run before the first Update, since Update and
 * OnLanguageChange read the stored event record.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;


public class CardItem : MonoBehaviour
{
	/// <summary>
	/// Copied from the content record in SetContent; OnLanguageChange appends it to a lookup key to
	/// find the card's title.
	/// </summary>
	[HideInInspector]
	public int index;
	public Image thumbnail;
	public Image logo;
	public Image stroke;
	public Image flash;
	public GameObject tagTimerCurrentValue;
	public TextMeshProUGUI tagTimerText;
	public GameObject tagTimerEnd;
	public TextMeshProUGUI tagTimerEndText;
	public TextMeshProUGUI itemTagText;
	public TextMeshProUGUI message;
	public TextMeshProUGUI messageV2;
	public Button openFocusButton;
	public Button openPopUpButton;
	public TextMeshProUGUI openPopUpTimerText;
	public GameObject innerShadow;
	public Button liveEventLocked;
	public TextMeshProUGUI liveEventLockedTimerText;
	/// <summary>
	/// Event record stored by SetContent: its buckets give the countdowns, Extra selects the focus
	/// button's action and Slot chooses the title label.
	/// </summary>
	RemoteConfigRecord LiveEvent;
	/// <summary>
	/// Set once the primary countdown falls below one second, so the ended tag is built once and
	/// OnLanguageChange knows to re-localize it.
	/// </summary>
	bool eventEnded;
	/// <summary>
	/// False while the secondary countdown still runs, so Update refreshes the locked countdown
	/// instead of the event timer.
	/// </summary>
	bool isStarted;
	bool IsMessageEvent;
	/// <summary>
	/// Records that the lock button and message were moved down 70 units, so UnlockLayout moves
	/// them back only once.
	/// </summary>
	bool layoutShifted;

	public void SetContent (RemoteConfigRecord LiveEvent, AssetLiveEventContent content, UnityEngine.Events.UnityAction onOpenFocus)
	{
		// Uses the content's alpha for the inner shadow; OnEnable resets it to fully opaque.
		if (null != innerShadow) innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, content.innerShadowFrontAlpha);

		index = content.index;
		this.LiveEvent = LiveEvent;
		thumbnail.sprite = content.thumbnailLargeFramesFront[0];
	
		// The frame animator is added only when missing, so a reused card keeps one component;
		// either way its interval and frames are replaced with this content's.
		if(thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null)
		{
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = content.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = content.thumbnailLargeFramesFront.ToArray();
		}else{
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = content.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = content.thumbnailLargeFramesFront.ToArray();
		}

		logo.sprite = content.logo;
		logo.SetNativeSize();
		int offsetX = 0;
		int offsetY = 0;

		// A per-language offset is added to the base offset; the first entry matching the selected
		// language's name wins, and with no match both stay zero. For example, a base of (10, -5)
		// with a matching entry of (4, 2) gives an anchored position of (14, -3).
		if(content.customLanguageLogoOffset != null)
		{
			for(int i = 0; i < content.customLanguageLogoOffset.Count; i++)
			{
				if(content.customLanguageLogoOffset[i].language.Equals(LanguageManager.Instance.GetSelectedLanguage().ToString()))
				{
					offsetX = content.customLanguageLogoOffset[i].logoOffsetX;
					offsetY = content.customLanguageLogoOffset[i].logoOffsetY;
					break;
				}
			}
		}

		logo.rectTransform.anchoredPosition = new Vector2(content.logoOffsetX+offsetX,content.logoOffsetY+offsetY) ;
		// The factor multiplies the current scale rather than replacing it: a scale of 1 with a
		// factor of 0.8 becomes 0.8.
		logo.rectTransform.localScale = logo.rectTransform.localScale * content.logoScaleFactor;
	
		// With an empty Extra the caller's focus handler is used; otherwise the button opens the
		// link held in Extra.
		if(this.LiveEvent.Extra.Length == 0)
		{
			openFocusButton.onClick.AddListener(onOpenFocus);
		}else{
			openFocusButton.onClick.AddListener(OnOpenFocusLinkClick);
		}

		openPopUpButton.onClick.AddListener(OnOpenPopUpClick);

		if(null != liveEventLocked) liveEventLocked.onClick.AddListener(OnLiveEventLockedClick);

		OnLanguageChange();

		// A positive secondary countdown means the event has not begun. The card then shows the
		// lock button, shifted down together with the message, or the pop-up button when no lock
		// button is assigned, with the remaining time formatted by FormatDurationHms.
		if(LiveEvent.SecondaryBucket.GetRemainingSeconds() > 0f)
		{
			if(null != liveEventLocked)
			{
				liveEventLocked.gameObject.SetActive(true);

				if(null != liveEventLockedTimerText) liveEventLockedTimerText.SetText(GameUtils.FormatDurationHms((int)LiveEvent.SecondaryBucket.GetRemainingSeconds()), true);
				if(layoutShifted!=true) 
				{
					LayoutHelper.OffsetPosition(liveEventLocked.gameObject.GetComponent<RectTransform>(),0,-70);
					LayoutHelper.OffsetPosition(message.GetComponent<RectTransform>(),0,-70);
					layoutShifted = true;
				}
			}else{
				openPopUpButton.gameObject.SetActive(true);
			}
			openPopUpTimerText.SetText(GameUtils.FormatDurationHms((int)LiveEvent.SecondaryBucket.GetRemainingSeconds()), true );
		}else{
			// Message events show no timer tag, and the listed reward kinds turn the countdown tag
			// on; any other kind leaves it as it was.
			isStarted = true;
			openFocusButton.gameObject.SetActive(true);

			switch (LiveEvent.Kind)
			{
				case LiveEventRewardKind.liveEventMessage: IsMessageEvent = true; break;
				case LiveEventRewardKind.liveEventFreeTea: tagTimerCurrentValue.gameObject.SetActive(true); break;
				case LiveEventRewardKind.liveEventFreeDiamonds: tagTimerCurrentValue.gameObject.SetActive(true); break;
				case LiveEventRewardKind.liveEventFreeStory: tagTimerCurrentValue.gameObject.SetActive(true); break;
				case LiveEventRewardKind.liveEventBonusStory: tagTimerCurrentValue.gameObject.SetActive(true);break;
				case LiveEventRewardKind.liveEventFreeAvatar: tagTimerCurrentValue.gameObject.SetActive(true);break;
			}
		}
	}

	/// <summary>
	/// Reverses the locked setup: it hides the lock and pop-up buttons, undoes the 70-unit shift if
	/// applied, shows the focus button, and shows the countdown tag unless this is a message event.
	/// </summary>
	void UnlockLayout ()
	{
		if(null != liveEventLocked)
		{
			liveEventLocked.gameObject.SetActive(false);
			if(layoutShifted==true){
				LayoutHelper.OffsetPosition(liveEventLocked.gameObject.GetComponent<RectTransform>(),0,70);
				LayoutHelper.OffsetPosition(message.GetComponent<RectTransform>(),0,70);
				layoutShifted = false;
			}
		}

		openPopUpButton.gameObject.SetActive(false);
		openFocusButton.gameObject.SetActive(true);
		tagTimerCurrentValue.gameObject.SetActive(!IsMessageEvent);
	}

	void OnOpenFocusLinkClick ()
	{
		OpenEventLink();
	}

	void OnOpenPopUpClick ()
	{
		ShowEventSoonPopup();
	}

	void OnLiveEventLockedClick ()
	{
		ShowEventSoonPopup();
	}

	/// <summary>
	/// Extra is Base64-decoded into a URL; a failure while decoding or opening is logged instead of
	/// escaping the click handler.
	/// </summary>
	void OpenEventLink ()
	{
		try
		{
			Application.OpenURL(GameUtils.DecodeBase64Text(this.LiveEvent.Extra));
		}catch(System.Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Both locked-state buttons show this same localized popup.
	/// </summary>
	void ShowEventSoonPopup ()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("eventsoon"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	}

	/// <summary>
	/// The stroke gets a 0-to-255 alpha pair over 0.1 s, and the flash a 255-to-0 pair over
	/// flashDuration. On tiers other than 0, the stroke's CanvasGroup, which Awake hides, is raised
	/// first.
	/// </summary>
	public void SetEffectsOnSnap (Transform snapTarget, float flashDuration)
	{
		if(PlatformChecks.GetCurrentTier() != 0)
		{
			if (stroke.GetComponent<CanvasGroup>() != null)
			{
				stroke.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
		ImageExtensions.SnapAlphaThenFade (stroke, 0f, 255f, 0.1f, Ease.Linear, null);
		ImageExtensions.SnapAlphaThenFade (flash, 255f, 0f, flashDuration, Ease.Flash, null);
	}

	/// <summary>
	/// Only tiers other than 0 fade the stroke back with the reverse 255-to-0 pair.
	/// </summary>
	public void SetEffectsOnEndSnap ()
	{
		if(PlatformChecks.GetCurrentTier() != 0)
		{
			if (stroke.GetComponent<CanvasGroup>() != null)
			{
				stroke.GetComponent<CanvasGroup>().alpha = 1;
			}
			ImageExtensions.SnapAlphaThenFade (stroke, 255f, 0f, 0.1f, Ease.Linear, null);
		}
	}
		
	void Update ()
	{
		if(isStarted)
		{
			if(!IsMessageEvent)
			{
				// This check runs before the display step, so the frame that ends the event writes
				// no timer text, and the flag makes the swap happen once.
				if(!eventEnded && LiveEvent.PrimaryBucket.GetRemainingSeconds() < 1)
				{
					eventEnded = true;
					tagTimerCurrentValue.gameObject.SetActive(false);
					tagTimerEnd.gameObject.SetActive(true);
					tagTimerEndText.SetText(LocalizationManager2.Instance.GetLocalizedText("eventended"), true );
				}

				if(!eventEnded && LiveEvent != null && LiveEvent.PrimaryBucket != null)
				{

					tagTimerText.SetText(GameUtils.FormatDurationHms((int)LiveEvent.PrimaryBucket.GetRemainingSeconds()), true );

					// A locked event keeps its timer text updated but hidden through the
					// CanvasGroup alpha.
					if(LiveEvent.IsLocked)
					{
						tagTimerCurrentValue.GetComponent<CanvasGroup>().alpha = 0;
					}else{
						tagTimerCurrentValue.GetComponent<CanvasGroup>().alpha = 1;
					}
				}
			}
		}else{
			// Once under one second remains, the event kind is read again and the layout unlocked;
			// until then both countdown labels are refreshed.
			if(LiveEvent.SecondaryBucket.GetRemainingSeconds() < 1)
			{
				isStarted = true;
				IsMessageEvent = LiveEvent.Kind == LiveEventRewardKind.liveEventMessage;
				UnlockLayout();
			}else{
				openPopUpTimerText.SetText(GameUtils.FormatDurationHms((int)LiveEvent.SecondaryBucket.GetRemainingSeconds()), true );
				if(null != liveEventLockedTimerText) liveEventLockedTimerText.SetText(GameUtils.FormatDurationHms((int)LiveEvent.SecondaryBucket.GetRemainingSeconds()), true );
			}
		}
	}

	void Awake ()
	{
		layoutShifted = false;
		// Hides the stroke's CanvasGroup on tiers other than 0, which matches SetEffectsOnSnap
		// raising it again.
		if(PlatformChecks.GetCurrentTier() != 0)
		{
			if (stroke.GetComponent<CanvasGroup>() != null)
			{
				stroke.GetComponent<CanvasGroup>().alpha = 0;
			}
		}
	}

	void OnEnable ()
	{
		// Overrides the content alpha that SetContent applied until SetContent runs again.
		if (null != innerShadow) innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
	}

	public void OnLanguageChange ()
	{
		// Slot 0 uses the message label and any other slot uses messageV2; the title is looked up
		// by the index-based key in the selected language, and the other label is hidden.
		if(LiveEvent.Slot == 0)
		{
			message.gameObject.SetActive(true);
			message.text = AssetLookup.LookupLocalizedText("liveeventcontent" + this.index.ToString(), "liveeventstitles", LanguageManager.Instance.GetSelectedLanguage() );
			message.SetText(AssetLookup.LookupLocalizedText("liveeventcontent" + this.index.ToString(), "liveeventstitles", LanguageManager.Instance.GetSelectedLanguage() ), true );
			messageV2.gameObject.SetActive(false);
		}else{
			messageV2.gameObject.SetActive(true);
			messageV2.text = AssetLookup.LookupLocalizedText("liveeventcontent" + this.index.ToString(), "liveeventstitles", LanguageManager.Instance.GetSelectedLanguage() );
			messageV2.SetText(AssetLookup.LookupLocalizedText("liveeventcontent" + this.index.ToString(), "liveeventstitles", LanguageManager.Instance.GetSelectedLanguage() ), true );
			message.gameObject.SetActive(false);
		}

		// The ended tag is re-localized only when the event has already ended.
		if(eventEnded)
		{
			tagTimerEndText.SetText(LocalizationManager2.Instance.GetLocalizedText("eventended"), true );
		}
	}
}
