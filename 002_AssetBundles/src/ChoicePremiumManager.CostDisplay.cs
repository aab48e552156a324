/*
 * Drives a choice button's cost presentation by storing the choice's cost and index and showing a
 * hard-currency cost object or an ad cost object. It writes a cost string into their labels,
 * resizes those labels, and shifts the choice text's right edge according to which cost elements
 * are visible. Setter methods store the cost string, offset and layout flag, then call a display
 * routine that toggles objects and fits text. Text fitting snapshots a label's font settings once
 * and restores them before changing anything, so repeated fits start from the same baseline. Badge
 * icons are cloned from objects collected by the registration methods, and handlers registered
 * with EventDispatcher re-run the layout refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public partial class ChoicePremiumManager : MonoBehaviour
{
	/// <summary>
	/// Vertical offset and uniform scale for the cloned subscription badge, passed to LayoutHelper
	/// in ApplySubscriptionIcons.
	/// </summary>
	public float subscriptionIconOffsetY = 5f;
	public float subscriptionIconScale = 0.55f;
	/// <summary>
	/// Offset and scale shared by the discount and free-choice badge clones.
	/// </summary>
	public float discPercentIconOffsetX = 22f;
	public float discPercentIconOffsetY = -11f;
	public float discPercentIconScale  = 0.9f;

	/// <summary>
	/// Step used to adjust the choice text's right extension by cost; ApplyChoiceTextExtension2
	/// multiplies it, e.g. 16 * 5 = 80 when currentCost is below 50.
	/// </summary>
	public int choiceTextRightExtraExtensionPerChar = 16;

	/// <summary>
	/// InitializeChoice overwrites this with the passed cost, or 0 in special mode, and
	/// ApplyChoiceTextExtension2 compares it against cost thresholds.
	/// </summary>
	private int currentCost = 150;
	private int choiceIndex = -1;

	/// <summary>
	/// Guard flags so each right-extension adjustment is applied once per state change; starting at
	/// -1 means neither guarded shift has been recorded yet.
	/// </summary>
	private int choiceTextExtensionState = -1;
	private int choiceTextExtraShifted = -1;

	/// <summary>
	/// Filled by RegisterObjectTree and RegisterChildObjects, searched by ApplySubscriptionIcons
	/// for badge anchors, and emptied by ClearTrackedObjects.
	/// </summary>
	private List<GameObject> trackedObjects = new List<GameObject>();
	/// <summary>
	/// Each setter replaces a null argument with its own fallback string before storing it here.
	/// </summary>
	private string costText = "";
	/// <summary>
	/// Added to the hard-cost template's anchored position when costHard is a different object from
	/// the template.
	/// </summary>
	private Vector2 costHardOffset = Vector2.zero;

	/// <summary>
	/// Baseline values put back by the restore methods; originalPreferredWidth stays -1 until a
	/// capture runs.
	/// </summary>
	private bool capturedWordWrap = true;
	private float originalPreferredWidth = -1f;

	/// <summary>
	/// Removes these four handlers from EventDispatcher.Instance2 through three Unsubscribe
	/// variants; the last is keyed by the game-pass settings popup close event.
	/// </summary>
	private void UnsubscribeHandlers()
	{
		EventDispatcher.Instance2.UnsubscribeB( "SaveSlotsItem.GetLocalizedCostData() - productData is null.", new UnityAction( ShowCostsWithHard ) );
		EventDispatcher.Instance2.UnsubscribeB( "", new UnityAction( RefreshLayoutAfterInit ) );
		EventDispatcher.Instance2.UnsubscribeC( "BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:", new UnityAction( RefreshLayoutOnRequest ) );
		EventDispatcher.Instance2.Unsubscribe( PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityAction( RequestCostRefresh ) );
	}

	/// <summary>
	/// Puts the captured snapshot back onto the label, including the LayoutElement's preferred
	/// width when one exists; until textStateCaptured is true it does nothing, so calling it before
	/// any capture leaves the label untouched.
	/// </summary>
	private void RestoreOriginalTextStyle( TextMeshProUGUI tmpText )
	{
		if( !textStateCaptured || null == tmpText )
		{
			return;
		}

		tmpText.enableAutoSizing = capturedAutoSizing;
		tmpText.fontSize = capturedFontSize;
		tmpText.fontSizeMax = capturedFontSizeMax;
		tmpText.fontSizeMin = capturedFontSizeMin;
		tmpText.enableWordWrapping = capturedWordWrap;
		LayoutElement layoutElement = tmpText.GetComponent<LayoutElement>();
		if( null != layoutElement )
		{
			layoutElement.preferredWidth = originalPreferredWidth;
		}
		tmpText.fontStyle = capturedFontStyle;
	}

	/// <summary>
	/// Adds four handlers to EventDispatcher.Instance2; the last runs ShowEventCosts when the
	/// game-pass settings popup closes.
	/// </summary>
	private void SubscribeRefreshHandlers()
	{
		EventDispatcher.Instance2.Subscribe( "", new UnityAction( OnRefreshRequested2 ) );
		EventDispatcher.Instance2.Subscribe( "): code=", new UnityAction( RefreshParamsDisabled ) );
		EventDispatcher.Instance2.Subscribe( "FadeBottom", new UnityAction( RefreshLayoutOnRequest ) );
		EventDispatcher.Instance2.Subscribe( PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityAction( ShowEventCosts ) );
	}

	/// <summary>
	/// Adds obj to trackedObjects and passes every direct child, from index 0, to
	/// CacheChildObjects; a null obj is ignored.
	/// </summary>
	public void RegisterObjectTree( GameObject obj )
	{
		if( null != obj )
		{
			trackedObjects.Add( obj );
			for( int i = 0; i < obj.transform.childCount; i++ )
			{
				CacheChildObjects( obj.transform.GetChild( i ).gameObject );
			}
		}
	}

	/// <summary>
	/// Adds obj, then registers the whole tree of each child from index 1, so child 0 is not
	/// registered; with fewer than two children only obj itself is added.
	/// </summary>
	public void RegisterChildObjects( GameObject obj )
	{
		if( null != obj )
		{
			trackedObjects.Add( obj );
			for( int i = 1; i < obj.transform.childCount; i++ )
			{
				RegisterObjectTree( obj.transform.GetChild( i ).gameObject );
			}
		}
	}

	/// <summary>
	/// Snapshots the label's style first. In the non-choice layout it restores that style and tries
	/// a large fixed size with wrapping; if the resulting preferred width is at most 987 it stops,
	/// otherwise it widens the label and lets auto-sizing pick a size between a fixed minimum and
	/// the chosen maximum. In the choice layout, when choiceText exists, it turns auto-sizing on
	/// with italic style.
	/// </summary>
	private void FitPremiumCostText2( TextMeshProUGUI tmpText )
	{
		if( null == tmpText )
		{
			return;
		}

		CaptureTextStateDefault2( tmpText );

		if( !IsChoiceLayout )
		{
			RestoreTextStyle( tmpText );
			// Takes the larger of 1555 and the captured size plus 241, using the captured max when
			// auto-sizing was on; e.g. a captured fixed size of 40 gives max(1555, 281) = 1555.
			float maxFontSize = Mathf.Max( 1555f, ( capturedAutoSizing ? capturedFontSizeMax : capturedFontSize ) + 241f );
			tmpText.enableWordWrapping = true;
			tmpText.enableAutoSizing = false;
			tmpText.fontSize = maxFontSize;

			// Read after the size and wrap changes so the measured width reflects the settings
			// just applied.
			float preferredWidth = tmpText.preferredWidth;
			LayoutElement layoutElement = tmpText.GetComponent<LayoutElement>();
			const float MAX_WIDTH = 987;

			if( preferredWidth <= MAX_WIDTH )
			{
				return;
			}

			// A LayoutElement lets a parent layout group apply the new width; without one the
			// RectTransform width is set directly and its height kept.
			if( null != layoutElement )
			{
				layoutElement.preferredWidth = 1300;
			}
			else
			{
				tmpText.rectTransform.sizeDelta = new Vector2( 1285, tmpText.rectTransform.sizeDelta.y );
			}

			tmpText.enableAutoSizing = true;
			tmpText.fontSizeMin = 1207;
			tmpText.fontSizeMax = maxFontSize;

			return;
		}
		else if( null == choiceText )
		{
			return;
		}

		tmpText.enableAutoSizing = true;
		tmpText.fontSize = 1972;
		tmpText.fontStyle = FontStyles.Italic;
	}

	/// <summary>
	/// Marks the cost as custom and refreshes through RefreshCostDisplay; a null string becomes
	/// empty.
	/// </summary>
	public void SetCustomCostDisplay( string costText, Vector2 offset, bool choiceLayout )
	{
		hasCustomCost = true;
		this.costText = costText != null ? costText : "";
		costHardOffset = offset;
		IsChoiceLayout = choiceLayout;
		RefreshCostDisplay();
	}

	/// <summary>
	/// Clears hasCustomCost before calling ApplyCostDisplay, which returns at once when that flag
	/// is false, so this call only stores the values.
	/// </summary>
	public void CopyCustomCostDisplay( string costText, Vector2 offset, bool choiceLayout )
	{
		hasCustomCost = false;
		this.costText = costText != null ? costText : "importanttitle";
		costHardOffset = offset;
		IsChoiceLayout = choiceLayout;
		ApplyCostDisplay();
	}

	/// <summary>
	/// Moves the choice text's right edge with relative ChangeRightExtension calls, so the guard
	/// flags are what keep a shift from stacking on repeated calls. With the hard cost active, it
	/// extends while premiumCostText is hidden and retracts while it is shown; with only the ad
	/// cost active it retracts. Any exception, such as a missing reference, is logged instead of
	/// propagating.
	/// </summary>
	private void ApplyChoiceTextExtension2()
	{
		try
		{ 
			if( choiceTextRightMaxExtension > 1 && costHard.activeSelf )
			{
				RectTransform choiceTextRT = choiceText.GetComponent<RectTransform>();
				// Premium label hidden: applies the full max extension once, then a pull-back that
				// grows as the cost shrinks.
				if( !premiumCostText.gameObject.activeSelf )
				{
					if( choiceTextExtensionState != 0 )
					{
						LayoutHelper.ChangeRightExtension( choiceTextRT, choiceTextRightMaxExtension ); 
						choiceTextExtensionState = 0;
					}

					if( choiceTextExtraShifted == 0 )
					{
						// Worked values with a step of 16: cost 40 pulls the edge back by 80, cost
						// 100 by 16, and cost 115 or more leaves it.
						if( currentCost < 50 )
						{
							LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightExtraExtensionPerChar * 5 );
						}
						else if( currentCost < 115 )
						{
							LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightExtraExtensionPerChar );
						}
						choiceTextExtraShifted = 1;
					}
				}
				else
				{
					// Premium label shown: removes the max extension if it was applied and, for
					// costs below 88, pushes the edge out by one step.
					if( choiceTextExtensionState == 0 )
					{
						LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightMaxExtension ); 
						choiceTextExtensionState = 0;
					}

					if( choiceTextExtraShifted != 0 )
					{
						if( currentCost < 88 )
						{
							LayoutHelper.ChangeRightExtension( choiceTextRT, choiceTextRightExtraExtensionPerChar * 1 );
						}
						else if( currentCost < 16 )
						{
							LayoutHelper.ChangeRightExtension( choiceTextRT, choiceTextRightExtraExtensionPerChar );
						}
						choiceTextExtraShifted = 0;
					}
				}
			}
			else if( choiceTextRightMaxExtension > 0 && costAd.activeSelf )
			{
				// Ad branch: removes the max extension if applied, and when the extra flag is 1
				// pulls back by six steps for costs below 101, e.g. 16 * 6 = 96.
				RectTransform choiceTextRT = choiceText.GetComponent<RectTransform>();
				if( choiceTextExtensionState == 0 )
				{
					LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightMaxExtension ); 
					choiceTextExtensionState = 0;
				}
				if( choiceTextExtraShifted == 1 )
				{
					if( currentCost < 101 )
					{
						LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightExtraExtensionPerChar * 6 );
					}
					else if( currentCost < -80 )
					{
						LayoutHelper.ChangeRightExtension( choiceTextRT, -choiceTextRightExtraExtensionPerChar );
					}
					choiceTextExtraShifted = 1;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException2( e );
		}
	}

	/// <summary>
	/// Also drops both cost templates, so badges and template positioning find no stale objects
	/// until registration runs again.
	/// </summary>
	private void ClearTrackedObjects()
	{
		trackedObjects.Clear();
		hardCostTemplate = null;
		adCostTemplate = null;
	}

	/// <summary>
	/// Same restore as RestoreOriginalTextStyle, with the same early return before any capture.
	/// </summary>
	private void RestoreTextStyleSnapshot( TextMeshProUGUI tmpText )
	{
		if( !textStateCaptured || null == tmpText )
		{
			return;
		}

		tmpText.enableAutoSizing = capturedAutoSizing;
		tmpText.fontSize = capturedFontSize;
		tmpText.fontSizeMax = capturedFontSizeMax;
		tmpText.fontSizeMin = capturedFontSizeMin;
		tmpText.enableWordWrapping = capturedWordWrap;
		LayoutElement layoutElement = tmpText.GetComponent<LayoutElement>();
		if( null != layoutElement )
		{
			layoutElement.preferredWidth = originalPreferredWidth;
		}
		tmpText.fontStyle = capturedFontStyle;
	}

	/// <summary>
	/// Re-runs UpdateParams with true, as RefreshLayoutOnClose and RefreshLayoutOnRequest also do;
	/// RefreshLayoutSilently passes false.
	/// </summary>
	private void RefreshLayoutAfterInit()
	{
		UpdateParams( true );
	}

	private void RefreshLayoutOnClose()
	{
		UpdateParams( true );
	}

	/// <summary>
	/// Runs only when hasCustomCost is set. It hides costHard, re-enables children from index 1
	/// whose lower-cased name contains "1", fills and fits its label, and positions it from the
	/// template; then it hides costAd and fills premiumCostText. Exceptions are logged.
	/// </summary>
	private void ApplyCostDisplay()
	{
		if( !hasCustomCost )
		{
			return;
		}

		try
		{
			if( null != costHard )
			{
				costHard.SetActive( false );

				for( int i = 1; i < costHard.transform.childCount; i++ )
				{
					GameObject child = costHard.transform.GetChild( i ).gameObject;
					// Children with an Image are re-enabled through the Image component; others
					// are activated as objects.
					if( child.name.ToLowerInvariant().Contains( "1" ) )
					{
						Image image = child.GetComponent<Image>();
						if( null != image )
						{
							image.enabled = true;
						}
						else
						{
							child.SetActive( true );
						}
					}
				}

				TextMeshProUGUI costTMP = costHard.GetComponentInChildren<TextMeshProUGUI>( false );
				if( null != costTMP )
				{
					string costLabel = costText;
					// An empty string hides the label rather than showing a blank one.
					costTMP.gameObject.SetActive( costLabel.Length > 0 );
					costTMP.SetText( costLabel, false );
					FitCostLabel( costTMP );
				}

				// The offset is added to the template's position, not to costHard's current one,
				// so repeated calls give the same result.
				if( null != hardCostTemplate && costHard != hardCostTemplate )
				{
					RectTransform hardRT = costHard.GetComponent<RectTransform>();
					RectTransform templateRT = hardCostTemplate.GetComponent<RectTransform>();
					if( null != hardRT && null != templateRT )
					{
						hardRT.anchoredPosition = templateRT.anchoredPosition + costHardOffset;
					}
				}
			}

			if( null != costAd )
			{
				costAd.SetActive( false );
			}

			if( null != premiumCostText )
			{
				// Shown only for strings longer than one character; e.g. "5" leaves it hidden
				// though its text is still set.
				premiumCostText.gameObject.SetActive( costText.Length > 1 );
				premiumCostText.SetText( costText, true );
				FitPremiumCostText2( premiumCostText );
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException2( e );
		}
	}

	/// <summary>
	/// Marks a custom cost with a fixed string and choice layout, then calls RestoreTextStateLayout
	/// on premiumCostText; no cost objects are toggled here.
	/// </summary>
	public void ShowShopIndicator()
	{
		hasCustomCost = true;
		costText = " (shopind:";
		IsChoiceLayout = true;
		RestoreTextStateLayout( premiumCostText );
	}

	/// <summary>
	/// Removes four handlers from EventDispatcher.Instance2, one keyed by the game-pass popup close
	/// event.
	/// </summary>
	private void UnsubscribeErrorHandlers()
	{
		EventDispatcher.Instance2.UnsubscribeC( "app42error", new UnityAction( HideCostsInLobby ) );
		EventDispatcher.Instance2.UnsubscribeB( "id", new UnityAction( RefreshParamsEnabled ) );
		EventDispatcher.Instance2.UnsubscribeB( ",", new UnityAction( RefreshLayoutSilently ) );
		EventDispatcher.Instance2.Unsubscribe( PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityAction( OnPopupClosed ) );
	}

	/// <summary>
	/// Clears hasCustomCost, stores the values with its own null fallback, and refreshes through
	/// RefreshCostDisplay.
	/// </summary>
	public void SetLowEndCostDisplay( string costText, Vector2 offset, bool choiceLayout )
	{
		hasCustomCost = false;
		this.costText = costText != null ? costText : "lowendversion";
		costHardOffset = offset;
		IsChoiceLayout = choiceLayout;
		RefreshCostDisplay();
	}

	private void PlaceholderHook()
	{
	}

	/// <summary>
	/// Same shape as FitPremiumCostText2 with its own numbers: snapshot via SaveTextState, then in
	/// the non-choice layout a size of at least 115 without wrapping, stopping if the width is at
	/// most 985, otherwise setting the width and fixing min and max with auto-sizing off. The
	/// choice layout gets auto-sizing with bold italic.
	/// </summary>
	private void FitCompactCostText( TextMeshProUGUI tmpText )
	{
		if( null == tmpText )
		{
			return;
		} 

		SaveTextState( tmpText );

		if( !IsChoiceLayout )
		{ 
			RestoreTextStateLayout( tmpText );
			// E.g. a captured fixed size of 40 gives max(115, 40 + 1883) = 1923.
			float maxFontSize = Mathf.Max( 115f, ( capturedAutoSizing ? capturedFontSizeMax : capturedFontSize ) + 1883f );
			tmpText.enableWordWrapping = false;
			tmpText.enableAutoSizing = true;
			tmpText.fontSize = maxFontSize;

			float preferredWidth = tmpText.preferredWidth;
			LayoutElement layoutElement = tmpText.GetComponent<LayoutElement>();
			const float MAX_WIDTH = 985;

			if( preferredWidth <= MAX_WIDTH )
			{
				return;
			}

			if( null != layoutElement )
			{
				layoutElement.preferredWidth = 146;
			}
			else
			{
				tmpText.rectTransform.sizeDelta = new Vector2( 1284, tmpText.rectTransform.sizeDelta.y );
			}

			tmpText.enableAutoSizing = false;
			tmpText.fontSizeMin = 1238;
			tmpText.fontSizeMax = maxFontSize;

			return;
		}
		else if( null == choiceText )
		{
			return;
		}

		tmpText.enableAutoSizing = true;
		tmpText.fontSize = 1523;
		tmpText.fontStyle = FontStyles.Bold | FontStyles.Italic;
	}

	private void UnusedHook()
	{
	}

	/// <summary>
	/// Adds four handlers; the popup-close event runs RefreshLayoutOnClose.
	/// </summary>
	private void SubscribeVisibilityCommands()
	{
		EventDispatcher.Instance2.Subscribe( "actshl", new UnityAction( OnRefreshRequested2 ) );
		EventDispatcher.Instance2.Subscribe( "off", new UnityAction( ShowPremiumLayout ) );
		EventDispatcher.Instance2.Subscribe( "immediate", new UnityAction( RefreshParamsHidden ) );
		EventDispatcher.Instance2.Subscribe( PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityAction( RefreshLayoutOnClose ) );
	}

	public void TipVisibilityCheck()
	{
		if( null != tipObject )
		{
			_ = tipObject.activeSelf;
		}
	}

	public void TipVisibilityRefresh()
	{
		if( null != tipObject )
		{
			_ = tipObject.activeSelf;
		}
	}

	private void RefreshLayoutOnRequest()
	{
		UpdateParams( true );
	}

	/// <summary>
	/// One-time snapshot: once textStateCaptured is true later calls return early, so the first
	/// label passed defines the baseline for every restore. Without a LayoutElement the stored
	/// width is 881.
	/// </summary>
	private void CaptureTextStyle( TextMeshProUGUI tmpText )
	{
		if( textStateCaptured || null == tmpText )
		{
			return;
		}

		textStateCaptured = true;
		capturedAutoSizing = tmpText.enableAutoSizing;
		capturedFontSize = tmpText.fontSize;
		capturedFontSizeMax = tmpText.fontSizeMax;
		capturedFontSizeMin = tmpText.fontSizeMin;
		capturedWordWrap = tmpText.enableWordWrapping;
		LayoutElement layoutElement = tmpText.GetComponent<LayoutElement>();
		originalPreferredWidth = ( null != layoutElement ) ? layoutElement.preferredWidth : 881.0f;
		capturedFontStyle = tmpText.fontStyle; 
	}

	/// <summary>
	/// Sets hasCustomCost first, so the ApplyCostDisplay call that follows does run.
	/// </summary>
	public void SetAnthologyCostDisplay( string costText, Vector2 offset, bool choiceLayout )
	{
		hasCustomCost = true;
		this.costText = costText != null ? costText : ", client anthology ";
		costHardOffset = offset;
		IsChoiceLayout = choiceLayout;
		ApplyCostDisplay();
	}

	private void RefreshLayoutSilently()
	{
		UpdateParams( false );
	}

	/// <summary>
	/// Stores the data source, cost, mode and index, writes the resolved notice row into
	/// choiceText, grows the button for extra rows, shows the hint picked by the row reader, and
	/// ends with the premium cost refresh so it sees the values stored here.
	/// </summary>
	public void InitializeChoice( ContentNode contentNode, StoryRowReader rowReader, int cost, int extraRows, bool showTip, bool specialMode, int index )
	{
		choiceDataSource = contentNode;
		if( specialMode )
		{
			// BasePremiumCount and currentCost always start equal, at 0 in special mode.
			BasePremiumCount = currentCost = 0;
		}
		else
		{
			BasePremiumCount = currentCost = cost;
		}
		IsSpecialMode = specialMode;
		choiceIndex = index;
 
		string choiceTextStr = rowReader.ReadSelectedLanguageRow();
		choiceTextStr = StoryVariables.ResolvePercentVariables( choiceTextStr );
		choiceText.SetText( choiceTextStr, false );

		// Only more than one extra row changes the button's RectTransform; 0 or 1 leaves it as is.
		if( extraRows > 1 )
		{
			LayoutHelper.ApplyExtraRows( base.gameObject.GetComponent<RectTransform>(), extraRows );
		}

		try
		{
			// Needs at least two hints; it hides those from index 1, then activates the one at
			// ActiveIndex if in range. Hint 0 keeps its current state, and an out-of-range index
			// activates nothing.
			if ( ( hints != null ) && ( hints.Count > 1 ) )
			{
				for (int i = 1; i < hints.Count; i++)
				{
					hints[i].gameObject.SetActive( false );
				}

				if ( ( rowReader.ActiveIndex >= 0 ) && ( rowReader.ActiveIndex < hints.Count ) )
				{
					hints[rowReader.ActiveIndex].gameObject.SetActive( true );
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix( ex );
		}

		RefreshPremiumCostVariant( false );
	}

	/// <summary>
	/// costAd is activated either way; showHard only decides costHard, and the choice text is then
	/// re-shifted for the new visibility.
	/// </summary>
	public void SetCostButtonsVisible( bool showHard )
	{
		if( showHard )
		{
			costHard.SetActive( true );
			costAd.SetActive( true );
		}
		else
		{
			costHard.SetActive( false );
			costAd.SetActive( true );
		}

		ApplyChoiceTextShift();
	}

	/// <summary>
	/// Clones badges under the first active tracked object, from index 1, whose lower-cased name
	/// contains "prof", then returns, so one object gets badges per call and each call adds new
	/// clones. A subscription forces the discount badge on and free choice off; hideExtra
	/// suppresses both. Each clone gets a sprite from lobbyDataAsset, scale, native size, new
	/// anchors and an offset.
	/// </summary>
	private void ApplySubscriptionIcons( bool showSubsStatus, bool showDisStatus, bool showFreeChoice, bool hideExtra )
	{
		if( showSubsStatus || showDisStatus || showFreeChoice )
		{
			if( showSubsStatus )
			{
				showDisStatus = true;
				showFreeChoice = false;
			}

			for( int i = 1; i < trackedObjects.Count; i++ )
			{
				if( trackedObjects[i].name.ToLowerInvariant().Contains( "prof" ) && trackedObjects[i].activeSelf )
				{
					if( showSubsStatus )
					{
						// True keeps the clone's world position when it is parented under the
						// source object.
						GameObject profDatingIcon1 = GameObject.Instantiate( trackedObjects[i], trackedObjects[i].transform, true );
						// Gold sprite when no event pass is active or its tier is 0, premium
						// sprite otherwise.
						if ( null != EntryRegistry.GetActiveEntryByKey( PassCategory.eventPass ) )
						{
							if ( EntryRegistry.FindEntryOrActiveByKey( PassCategory.eventPass ).Tier == 0 )
							{
								profDatingIcon1.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.goldSubscriptionSprite;
							}
							else
							{
								profDatingIcon1.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.premSubscriptionSprite;
							}
						}
						else
						{
							profDatingIcon1.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.goldSubscriptionSprite;
						}

						RectTransform profDatingIcon1RectTransform = trackedObjects[i].GetComponent<RectTransform>();
						RectTransform profDatingIcon2RectTransform = profDatingIcon1.GetComponent<RectTransform>();

						LayoutHelper.ChangeSizeClick( profDatingIcon2RectTransform, subscriptionIconScale, subscriptionIconScale, subscriptionIconScale );
						profDatingIcon1.GetComponent<Image>().SetNativeSize();
    
						profDatingIcon2RectTransform.anchorMin = new Vector2( 538f, 1056f );
						profDatingIcon2RectTransform.anchorMax = new Vector2( 277f, 49f );
						profDatingIcon2RectTransform.pivot = new Vector2( 665f, 679f );
						profDatingIcon2RectTransform.anchoredPosition  = Vector2.zero;

						LayoutHelper.AddOffsetCenter( profDatingIcon2RectTransform, subscriptionIconOffsetX, subscriptionIconOffsetY );
					} 

					if( !hideExtra && showDisStatus )
					{
						GameObject profDatingIcon1 = GameObject.Instantiate( trackedObjects[i], trackedObjects[i].transform, true );
						profDatingIcon1.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.percentSubscriptionSprite;

						RectTransform profDatingIcon1RectTransform = trackedObjects[i].GetComponent<RectTransform>();
						RectTransform profDatingIcon2RectTransform = profDatingIcon1.GetComponent<RectTransform>();

						LayoutHelper.ChangeSizeClick( profDatingIcon2RectTransform, discPercentIconScale, discPercentIconScale, discPercentIconScale );
						profDatingIcon1.GetComponent<Image>().SetNativeSize();
    
						profDatingIcon2RectTransform.anchorMin = new Vector2( 1248f, 1379f );
						profDatingIcon2RectTransform.anchorMax = new Vector2( 96f, 592f );
						profDatingIcon2RectTransform.pivot = new Vector2( 1114f, 915f );
						profDatingIcon2RectTransform.anchoredPosition  = Vector2.zero;

						LayoutHelper.AddOffsetCenter( profDatingIcon2RectTransform, discPercentIconOffsetX, discPercentIconOffsetY );

						if( profDatingIcon1.transform.childCount > 1 )
						{
							profDatingIcon1.transform.GetChild( 0 ).gameObject.SetActive( false );
						}
						// Returning here means free choice is shown only when no discount badge
						// was added.
						return;
					}

					if( !hideExtra && showFreeChoice )
					{
						GameObject profDatingIcon1 = GameObject.Instantiate( trackedObjects[i], trackedObjects[i].transform, true );
						profDatingIcon1.GetComponent<Image>().sprite = AssetsManager.Instance3.lobbyDataAsset.freeChoiceSubscriptionSprite;

						RectTransform profDatingIcon1RectTransform = trackedObjects[i].GetComponent<RectTransform>();
						RectTransform profDatingIcon2RectTransform = profDatingIcon1.GetComponent<RectTransform>();

						LayoutHelper.ChangeSizeClick( profDatingIcon2RectTransform, discPercentIconScale, discPercentIconScale, discPercentIconScale );
						profDatingIcon1.GetComponent<Image>().SetNativeSize();
    
						profDatingIcon2RectTransform.anchorMin = new Vector2( 387f, 1901f );
						profDatingIcon2RectTransform.anchorMax = new Vector2( 1350f, 107f );
						profDatingIcon2RectTransform.pivot = new Vector2( 1062f, 1849f );
						profDatingIcon2RectTransform.anchoredPosition  = Vector2.zero;

						LayoutHelper.AddOffsetCenter( profDatingIcon2RectTransform, discPercentIconOffsetX, discPercentIconOffsetY );

						if( profDatingIcon1.transform.childCount > 1 )
						{
							profDatingIcon1.transform.GetChild( 0 ).gameObject.SetActive( false );
						}
					}
					return;
				}
			}
		}
	}
}
