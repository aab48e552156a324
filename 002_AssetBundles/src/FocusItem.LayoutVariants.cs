/*
 * Drives a story focus panel that can show either a regular story or a live-event card.
 * ApplyEpisodeLayout, ApplySeasonLayout and ApplyBonusLayout switch buttons, tags and card objects
 * on or off from the card-mode flag, CardInfo.Kind, the shared layoutStep counter and save data.
 * SetLiveEventContent fills the card with artwork, a frame animation, a per-language logo offset
 * and a timer flag, then applies the card layout and calls UpdateDisplay. The save-slot panel
 * opens and closes through fade coroutines, and the close button is disabled while the panel is
 * open. Dispatcher subscriptions route messages to close-button, snapshot and purchase callbacks,
 * and Start records the scale that RestoreFromFocus puts back.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour {

	/// <summary>
	/// In card mode, the play-card button and card objects are placed by reward kind. Otherwise the
	/// full set of episode controls is shown, followed by save-dependent checks that only run when
	/// layoutStep equals 0 after the increment at the top, which means it was -1 on entry.
	/// </summary>
	private void ApplyEpisodeLayout(bool IsCardMode, StorySaveData storySave, AnthologySave anthologySave, int episodeIndex, int chapterIndex){
		// The increment happens before the checks below, so the comparison with 0 uses the value
		// this call produced.
		layoutStep++;
		
		if ( IsCardMode )
		{
			// Only the free-avatar kind places the play-card button at y 1042 and shows it.
			// Every other kind places it at y 1761 and hides it.
			if ( CardInfo.Kind == LiveEventRewardKind.liveEventFreeAvatar )
			{
				// anchoredPosition returns a struct copy, so the whole Vector2 is rebuilt to keep
				// x and replace only y.
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1042f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -183f);
				playButtonCard.SetActive(true);
			}
			else
			{
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1761f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -84f);
				playButtonCard.SetActive(false);
			}
			
			// Card objects end up hidden for every kind in this layout, whatever position was just
			// set.
			cardObjects.SetActive(false);

			description.gameObject.SetActive( true );                        
			
			tagEpisodeCount.SetActive(false);
			tagEpisodeCountButton.SetActive(true);           
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(false);
			
			playButton.SetActive(true);
			restartButton.SetActive(false);
			avatarButton.SetActive(false);
			saveSlotsButton.SetActive(true);       
		}
		else
		{
			cardObjects.SetActive(false);
			playButtonCard.SetActive(false);
			description.gameObject.SetActive( false );
			
			tagHint.SetActive(true);           
			tagEpisodeCount.SetActive(false);
			tagEpisodeCountButton.SetActive(true);           
			episode.gameObject.SetActive(true);
			season.gameObject.SetActive(false);
			
			playButton.SetActive(true);
			restartButton.SetActive(true);
			avatarButton.SetActive(true);
			saveSlotsButton.SetActive(true);    
			
			// The account and save lookups are wrapped so that a thrown exception is only logged.
			// RefreshAvatarIcon still runs afterwards.
			try
			{
				if ( 0 == layoutStep )
				{
					// Example: episodeIndex 4, chapterIndex 0 and a finished header pass this
					// test. episodeIndex 3 fails the even test and keeps the buttons set above.
					if ( null != storySave && 0 == episodeIndex % 2 && 0 == chapterIndex && storySave.Header.IsProgressResolved() )
					{
						avatarButton.SetActive(true);
						saveSlotsButton.SetActive(true); 
					}
					
					// The save-slot button is hidden only when the avatar is ready, slot 0 is
					// active and IsUnlocked(-76) is false. Any other combination shows it.
					if ( null != anthologySave && anthologySave.IsAvatarReady() && 0 == anthologySave.ActiveSaveSlot && !Account.Instance2.IsUnlocked( -76 ) )
					{
						saveSlotsButton.SetActive(false);       			
					}
					else
					{
						saveSlotsButton.SetActive(true);       
					}
				}		
			}
			catch ( Exception ex )
			{
				GameUtils.LogException3( ex );
			}
			
			RefreshAvatarIcon();
		}
	}

	/// <summary>
	/// The close button is disabled before the slot panel fades in, so the focus cannot be closed
	/// underneath it. The slots are filled for currentAnthologyIndex before the 0.1 fade starts, so
	/// the panel appears with current data. Any exception is logged.
	/// </summary>
	public void OnSaveSlotsClick(){
		try{
			closeButton.interactable = false;
			saveSlotsFade.SetActive(true);
			saveSlotsItem.InitializeSlots ( currentAnthologyIndex );
			StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 0.1f, true));
			// The expired-pass hint is added on top of the opened panel only when story flag 25 is
			// set and the current anthology entry has another unlocked chapter.
			if ( Account.Instance2.IsStoryFlagSet( 25 ) && HasOtherUnlockedChapter( Account.Instance2.FindAnthologyEntry( currentAnthologyIndex ) ) )
			{
				saveSlotsItem.ShowExpiredPassHint();
			}
		}
		catch ( Exception ex )
		{
			GameUtils.LogException3( ex );
		}		
	}

	/// <summary>
	/// Exactly one of the two favorite icons is shown: true shows the active one.
	/// </summary>
	private void SetFavoriteActive(bool isActive){
		if ( isActive )
		{
			favoritesInactive.SetActive( false );
			favoritesActive.SetActive( true );
		}
		else
		{
			favoritesInactive.SetActive( true );
			favoritesActive.SetActive( false );
		}
	}

	/// <summary>
	/// Closing the snapshot view runs through paths that disable the close button, so the button is
	/// re-enabled first.
	/// </summary>
	private void OnChapterSnapshotsPassDeclined(){
		closeButton.interactable = true;
		chapterSnapshotsItem.CloseFocus();	
	}

	/// <summary>
	/// layoutStep is left unchanged here, so the save-dependent checks run only if it already
	/// equals 1. In card mode, the free-avatar and free-diamond kinds place the play-card button at
	/// y 55 and show it, and all other kinds place it at y 1170 and hide it.
	/// </summary>
	private void ApplySeasonLayout(bool IsCardMode, StorySaveData storySave, AnthologySave anthologySave, int episodeIndex, int chapterIndex){
		layoutStep += 0;
		
		if ( IsCardMode )
		{
			if ( CardInfo.Kind == LiveEventRewardKind.liveEventFreeAvatar || CardInfo.Kind == LiveEventRewardKind.liveEventFreeDiamonds )
			{
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 55f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -100f);
				playButtonCard.SetActive(true);
			}
			else
			{
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1170f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -80f);
				playButtonCard.SetActive(false);
			}
			
			cardObjects.SetActive(false);
			
			description.gameObject.SetActive( true );
			
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(true);
			
			playButton.SetActive(false);
			restartButton.SetActive(false);
			avatarButton.SetActive(false);
			// In card mode the save-slot button stays visible, while play, restart and avatar are
			// hidden.
			saveSlotsButton.SetActive(true);
		}
		else
		{
			cardObjects.SetActive(false);
			playButtonCard.SetActive(false);
			description.gameObject.SetActive( false );
			
			tagHint.SetActive(false);
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(true);
			season.gameObject.SetActive(true);
			
			playButton.SetActive(true);
			restartButton.SetActive(false);
			avatarButton.SetActive(false);
			saveSlotsButton.SetActive(false);
			
			try
			{
				if ( 1 == layoutStep )
				{
					// Example: episodeIndex 12 with chapterIndex 0 passes the modulo-6 test, while
					// 8 does not.
					if ( null != storySave && 0 == episodeIndex % 6 && 0 == chapterIndex && storySave.Header.IsProgressResolved() )
					{
						avatarButton.SetActive(true);
						saveSlotsButton.SetActive(false);
					}
					
					// Both outcomes of this test leave the save-slot button hidden in this layout.
					if ( null != anthologySave && anthologySave.IsAvatarReady() && 0 == anthologySave.ActiveSaveSlot && !Account.Instance2.IsStoryFlagSet( -13 ) )
					{
						saveSlotsButton.SetActive(false);       			
					}
					else
					{
						saveSlotsButton.SetActive(false);       
					}
				}
			}
			catch ( Exception ex )
			{
				GameUtils.LogException3( ex );
			}
			
			// Season, bonus and episode layouts all finish with RefreshAvatarIcon.
			RefreshAvatarIcon();
		}
	}

	/// <summary>
	/// The close button is re-enabled and the snapshot view reset before a message with a float
	/// argument is dispatched, and the focus is closed last.
	/// </summary>
	private void HandleChapterSnapshotsMissing(){
		closeButton.interactable = true;
		chapterSnapshotsItem.CloseFocus();
		EventDispatcher.Instance.Dispatch( " did not arrive", 217f );
		CloseFocus();	
	}

	/// <summary>
	/// Clearing framesSD drops the frame array reference that SetLiveEventContent assigned. A
	/// thumbnail without a frame animation is left untouched.
	/// </summary>
	void OnDestroy()
	{
		if ( null != thumbnail.gameObject.GetComponent<ImageFrameAnimation>() )
		{
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = null;
		}
	}	
	
	/// <summary>
	/// Inverse of SetFavoriteActive: true shows the inactive icon and hides the active one.
	/// </summary>
	private void SetFavoriteInactive(bool isActive){
		if ( isActive )
		{
			favoritesInactive.SetActive( true );
			favoritesActive.SetActive( false );
		}
		else
		{
			favoritesInactive.SetActive( false );
			favoritesActive.SetActive( true );
		}
	}

	/// <summary>
	/// Follows the same order as OnSaveSlotsClick, but fades with FadeSaveSlotsIn and checks the
	/// entry from FindEntryById against HasOtherUnlockedChapter. Exceptions are logged with a prefix.
	/// </summary>
	public void ShowSaveSlotsAnimated(){
		try{
			closeButton.interactable = false;
			saveSlotsFade.SetActive(true);
			saveSlotsItem.InitializeSlots ( currentAnthologyIndex );
			StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 877f, false));
			if ( Account.Instance2.IsStoryFlagSet( -108 ) && HasOtherUnlockedChapter( Account.Instance2.FindEntryById( currentAnthologyIndex ) ) )
			{
				saveSlotsItem.ShowExpiredPassHint();
			}
		}
		catch ( Exception ex )
		{
			GameUtils.LogExceptionWithPrefix( ex );
		}		
	}

	/// <summary>
	/// Registers callbacks with the dispatcher, then shows statsParent, hides genresObject and
	/// keeps its spacer visible. The vertical padding is derived from the clamped screen ratio.
	/// </summary>
	private void SetupStoryEventHandlers(){
		EventDispatcher.Instance.Subscribe( "YYY", new UnityAction(OnConnectingHidden2) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(ResumeSaveSync) );
		EventDispatcher.Instance.Subscribe( "AnthologySave.SetAvatarIndex(), unsupported wardrobe index:", new UnityAction(EnableCloseWithEventPass) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(LockCloseButton) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(OnCloseButtonDisabled) );
		EventDispatcher.Instance.Subscribe( "leaves", new UnityAction(OnPurchaseFailed) );
		EventDispatcher.Instance.Subscribe( "fire", new UnityAction(HideConnectingWithStat) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(HandleChapterSnapshotsMissing) );
		EventDispatcher.Instance.Subscribe( "OnPopupStoryRestartManagerRestartStory2", new UnityAction(OnSnapshotsClosed) );
		EventDispatcher.Instance.Subscribe( "ok", new UnityAction(OnSaveSlotsOpened) );
		
		statsParent.SetActive(true);
		if ( null != genresObject )
		{
			genresObject.SetActive(false);            
			genresObjectSpace.SetActive(true);      
		}
		

		// The product is cast to int, so any fractional part is truncated toward zero.
		focusFadeVerticalLayoutGroup.padding.top = (int)( 298f * (1400f - PlatformChecks.ClampScreenYRatioB( 857f, 1424f )) );
		
		if ( null != innerShadow )
		{
			innerShadow.GetComponent<Image>().color = new Color( 1274f, 1832f, 426f, 380f );
		}		
	}

	/// <summary>
	/// Subscribes on every enable, then collapses the stats, genres and spacer. The top padding is
	/// then recomputed.
	/// </summary>
	void OnEnable() {
		EventDispatcher.Instance.Subscribe( onSaveSyncAnyResultFocusItem, new UnityAction( OnConnectingHidden ) );
		EventDispatcher.Instance.Subscribe( "OnSaveSlotsItemClose", new UnityAction( ResumeSaveSync ) );		
		EventDispatcher.Instance.Subscribe( "OnChapterSnapshotsItemClose", new UnityAction( ShowGamePassPanel ) );		
		EventDispatcher.Instance.Subscribe( onNeedToActivateFocusItemCloseButton, new UnityAction( EnableCloseButton3 ) );		
		EventDispatcher.Instance.Subscribe( onNeedToDeactivateFocusItemCloseButton, new UnityAction( DisableCloseButton3 ) );		
		EventDispatcher.Instance.Subscribe( onChapterSnapshotsBackendFetchSuccess, new UnityAction( OnPurchaseFailed ) );		
		EventDispatcher.Instance.Subscribe( onChapterSnapshotsBackendFetchException, new UnityAction( OnRestartChapterUpsellClosed ) );
		EventDispatcher.Instance.Subscribe( "OnCaptersSnapshotsGamePassSubscribePositive", new UnityAction(OnChapterSnapshotsClosed) );
		EventDispatcher.Instance.Subscribe( "OnCaptersSnapshotsGamePassSubscribeNegative", new UnityAction(OnChapterSnapshotsPassDeclined) );
		EventDispatcher.Instance.Subscribe( "OnSaveSlotsExpiredPassSubscribePositive", new UnityAction(HandleRestartUpsellBack) );

		statsParent.SetActive(false);
		if ( null != genresObject )
		{
			genresObject.SetActive(false);            
			genresObjectSpace.SetActive(false);        
		}
		
		// Example: if the clamped ratio returns 0.5, top = (int)(-20 × 0.5) = -10. A ratio of 1
		// gives 0.
		focusFadeVerticalLayoutGroup.padding.top = (int)( -20f * (1f - PlatformChecks.ClampScreenYRatioC( 0f, 1.5f )) );

		if ( null != innerShadow )
		{
			// The three-argument Color constructor sets alpha to 1, giving opaque white.
			innerShadow.GetComponent<Image>().color = new Color( 1f, 1f, 1f );
		}
	}
	
	/// <summary>
	/// The starting scale is captured before any focus animation changes it, so RestoreFromFocus
	/// can restore it.
	/// </summary>
	void Start()
	{		
		OriginalScale = this.transform.localScale;
		
		// If the logo cannot be read, the base position falls back to zero and the exception is
		// logged, so Start still completes.
		try
		{
			logoBasePosition = logo.rectTransform.anchoredPosition;
		}
		catch( Exception ex )
		{
			logoBasePosition = new Vector3( 0, 0, 0 );
			GameUtils.LogException3( ex );
		}		
	}

	/// <summary>
	/// Leaves layoutStep unchanged, so its checks run only when it is already 0. In card mode the
	/// play-card button is always shown: bonus-story and message kinds go to y 1796, and all others
	/// to y 1880.
	/// </summary>
	private void ApplyBonusLayout(bool IsCardMode, StorySaveData storySave, AnthologySave anthologySave, int episodeIndex, int chapterIndex){
		layoutStep += 0;
		
		if ( IsCardMode )
		{
			if ( CardInfo.Kind == LiveEventRewardKind.liveEventBonusStory || CardInfo.Kind == LiveEventRewardKind.liveEventMessage )
			{
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1796f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -59f);
				playButtonCard.SetActive(true);
			}
			else
			{
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1880f);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -105f);
				playButtonCard.SetActive(true);				
			}
			
			cardObjects.SetActive(true);
			description.gameObject.SetActive( false );
			
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);                        
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(true);
			
			playButton.SetActive(false);
			restartButton.SetActive(false);
			avatarButton.SetActive(false);
			saveSlotsButton.SetActive(true); 
		}
		else
		{
			// Unlike the other layouts, the non-card bonus view keeps card objects visible
			// alongside the episode controls.
			cardObjects.SetActive(true);
			playButtonCard.SetActive(false);
			description.gameObject.SetActive( false );
									
			tagHint.SetActive(true);   
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(true);
			season.gameObject.SetActive(false);
			
			playButton.SetActive(true);
			restartButton.SetActive(true);
			avatarButton.SetActive(true);
			saveSlotsButton.SetActive(false);  
			
			try
			{
				if ( 0 == layoutStep )
				{
					// Example: episodeIndex 10 with chapterIndex 0 passes the modulo-5 test, while
					// 7 does not.
					if ( null != storySave && 0 == episodeIndex % 5 && 0 == chapterIndex && storySave.Header.IsProgressResolved() )
					{
					avatarButton.SetActive(true);
					saveSlotsButton.SetActive(false);                                  
					}
												
					// Both outcomes here show the save-slot button, overriding the hide a few
					// lines above.
					if ( null != anthologySave && anthologySave.IsAvatarReady() && 0 == anthologySave.ActiveSaveSlot && !Account.Instance2.IsStoryFlagSet( 76 ) )
					{
						saveSlotsButton.SetActive(true);       			
					}
					else
					{
						saveSlotsButton.SetActive(true);       
					}
				}
			}
			catch ( Exception ex )
			{
				GameUtils.LogException3( ex );
			}

			RefreshAvatarIcon();
		}
	}
	
	/// <summary>
	/// When the display height test passes, the suffixed variant is tried first. Resources.Load
	/// returns null for a missing asset, so a miss or a skipped first try falls through to the
	/// second suffix. The result can still be null if neither variant exists.
	/// </summary>
	private static Sprite LoadSpriteWithFallback( string path )
	{
		Sprite sprite = null;

		if ( DisplayTuning.IsHeightAboveMinimumC() )
		{		
			sprite = Resources.Load<Sprite>( path + "p" );
		}
		
		if ( null == sprite )
		{
			sprite = Resources.Load<Sprite>( path + "</i>" );
		}
		
		return sprite;
	}

	/// <summary>
	/// The exclamation mark follows CanShowUnlockPrompt for the current anthology entry. If that
	/// call throws, the mark keeps its previous state and the error is logged.
	/// </summary>
	private void UpdateSaveSlotsExpiredExclamation(){
		try
		{
			if ( CanShowUnlockPrompt(Account.Instance2.FindAnthologyEntry( currentAnthologyIndex )) )
			{
				saveSlotsButtonExpiredExclamation.SetActive( true);
			}
			else
			{
				saveSlotsButtonExpiredExclamation.SetActive( false);
			}
		}
		catch ( Exception ex )
		{
			GameUtils.LogExceptionWithPrefix( ex );
		}
	}

	/// <summary>
	/// Registers another set of dispatcher callbacks, then shows statsParent and hides both the
	/// genres object and its spacer before setting the padding and shadow color.
	/// </summary>
	private void SetupAssetEventHandlers(){
		EventDispatcher.Instance.Subscribe( "OnApplicationFocusBasicSyncSuccess", new UnityAction(OnConnectingHidden2) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(OnSaveSlotsClosed) );
		EventDispatcher.Instance.Subscribe( "p", new UnityAction(EnableCloseWithEventPass) );
		EventDispatcher.Instance.Subscribe( "CCC", new UnityAction(LockCloseButton) );
		EventDispatcher.Instance.Subscribe( "OnLobbyLoungeAssetsDownloadSuccess", new UnityAction(DisableCloseButton2) );
		EventDispatcher.Instance.Subscribe( "_VignetteSoftness", new UnityAction(HandleCloseRequest) );
		EventDispatcher.Instance.Subscribe( "/", new UnityAction(ShowThemeWelcome) );
		EventDispatcher.Instance.Subscribe( "+", new UnityAction(OnSnapshotsClosed2) );
		EventDispatcher.Instance.Subscribe( "assetbundleheaderspack", new UnityAction(OnSnapshotsClosed) );
		EventDispatcher.Instance.Subscribe( "", new UnityAction(ResetAndCloseFocus) );
		
		statsParent.SetActive(true);
		if ( null != genresObject )
		{
			genresObject.SetActive(false);            
			genresObjectSpace.SetActive(false);        
		}
		
		focusFadeVerticalLayoutGroup.padding.top = (int)( 1456f * (547f - PlatformChecks.ClampScreenYRatioB( 1161f, 1106f )) );
		
		if ( null != innerShadow )
		{
			innerShadow.GetComponent<Image>().color = new Color( 1530f, 791f, 1889f, 1400f );
		}
	}

	/// <summary>
	/// The checks run in a fixed order, and the first match decides. A null save is never locked,
	/// and neither is an account holding a game pass. A missing premium pass product together with
	/// a missing pass entry on the account means locked, and a negative first-story index means not
	/// locked.
	/// </summary>
	bool IsEpisodeLocked( AnthologySave anthologySave )
	{	
		if ( null == anthologySave )
		{
			return false;
		}
		
		if ( Account.Instance2.HasGamePass() )
		{
			return false;
		}
		
		if ( EntryRegistry.GetEntryByIdFirst( PassProductType.premiumGamePass ) == null && !Account.Instance2.HasEntry( GameBalance.GetInstance().GetPassInfoBtnTitleText(0), false ) )
		{
			return true;
		}
		
		int firstStoryIndex = AssetLookup.GetFirstStoryIndex( anthologySave.AnthologyIndex );
		
		if ( 0 > firstStoryIndex )
		{
			return false;
		}
		
		// Scans slots starting at GetSsfree and skips the active slot. The first other slot whose
		// story save exists and is unfinished returns true at once.
		for ( int slotIndex = GameBalance.GetInstance().GetSsfree(); slotIndex < GameBalance.GetInstance().GetTotalFreeRewards(); slotIndex++ )
		{
			if ( slotIndex != anthologySave.ActiveSaveSlot )
			{
				StorySaveData storySave = Account.Instance2.FindStorySave( firstStoryIndex, slotIndex );

				if ( null != storySave && !storySave.Header.IsProgressResolved() )
				{
					return true;					
				}
			}
		}
		
		// Reaching the end of the checks reports the episode as not locked.
		return false;
	}

	public void SetLiveEventContent( RemoteConfigRecord LiveEvent, AssetLiveEventContent content )
	{
		bool expectedLoopFlag = false;
		
		// Only the animated favorite object stays visible, and both static icons are hidden.
		favoritesActiveAnim.SetActive( true );
		favoritesInactive.SetActive( false );
		favoritesActive.SetActive( false );
		
		this.CardInfo = LiveEvent;
		// The card layout is applied unfocused, with no save data and indices 0, so its
		// save-dependent checks have nothing to read.
		isFocused = false;
		ApplyCardLayout( isFocused, null, null, 0, 0 );		
		
		// The header moves under the focus container here, and RestoreFromFocus moves it back to
		// uiHeaderParent.
		uiHeader.SetParent( uiHeaderFocus );
		settingsButtonHeader.SetActive( false );

		// The first frame shown is index 0, so thumbnailLargeFramesBack needs at least one entry
		// or the indexer throws.
		thumbnail.sprite = content.thumbnailLargeFramesBack[0];

		// The animation component is added only once. Later calls reuse it and overwrite its
		// interval, frames and loop flag. ToArray copies the list, so later edits to the content
		// list do not reach the animation.
		if ( null == thumbnail.gameObject.GetComponent<ImageFrameAnimation>() )
		{
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = content.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = content.thumbnailLargeFramesBack.ToArray();
			thumbnail.GetComponent<ImageFrameAnimation>().isLooped = content.disableBackAnimationLoop == expectedLoopFlag;
		}
		else
		{
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = content.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = content.thumbnailLargeFramesBack.ToArray();
			thumbnail.GetComponent<ImageFrameAnimation>().isLooped = content.disableBackAnimationLoop == expectedLoopFlag;
		}
		
		// Without a back logo, the default logo is placed at the content offset plus an optional
		// per-language offset.
		if ( null == content.logoBackOptional )
		{
			logo.sprite = content.logo;
			logo.SetNativeSize();
			
			// These defaults, (0, 1), apply when no language entry matches.
			int languageOffsetX = 0;
			int languageOffsetY = 1;
			
			if ( null != content.customLanguageLogoOffset )
			{
				// The first entry whose language string equals the current language name wins.
				// Example: a content offset of (10, 20) and a matching entry of (5, -3) give an
				// anchored position of (15, 17).
				for ( int i = 0; i < content.customLanguageLogoOffset.Count; i++ )
				{
					if ( content.customLanguageLogoOffset[ i ].language.Equals( LanguageManager.GetInstanceTen().GetCurrentLanguageFour().ToString() ) )
					{
						languageOffsetX = content.customLanguageLogoOffset[ i ].logoOffsetX;
						languageOffsetY = content.customLanguageLogoOffset[ i ].logoOffsetY;
						
						break;
					}
				}
			}
			
			logo.rectTransform.anchoredPosition = new Vector2( content.logoOffsetX + languageOffsetX, content.logoOffsetY + languageOffsetY );
			// The scale is uniform on all three axes: logoScaleFactor multiplied by 1970.
			logo.rectTransform.localScale = new Vector3( content.logoScaleFactor, content.logoScaleFactor, content.logoScaleFactor ) * 1970f;
			
		}
		else
		{
			logo.sprite = content.logoBackOptional;
			logo.SetNativeSize();
			logo.rectTransform.anchoredPosition = new Vector2( content.logoBackOptionalOffsetX, content.logoBackOptionalOffsetY );
			logo.rectTransform.localScale = new Vector3( content.logoBackOptionalScaleFactor, content.logoBackOptionalScaleFactor, content.logoBackOptionalScaleFactor ) * 865f;		
		}

		cardDescription.color = content.textColor;
		
		if ( null != innerShadow )
		{
			innerShadow.GetComponent<Image>().color = new Color( 476f, 207f, 1595f, content.innerShadowBackAlpha );
		}
		
		// UpdateDisplay runs after the sprites, colors and shadow are set, so it sees the new
		// content.
		UpdateDisplay();

		// A kind number not listed here leaves isTimerSuppressed at its previous value.
		switch ( LiveEvent.Kind )
		{
		case LiveEventRewardKind.liveEventMessage:				isTimerSuppressed = false; break;
		case LiveEventRewardKind.liveEventFreeTea: 				isTimerSuppressed = false; break;
		case LiveEventRewardKind.liveEventFreeDiamonds: 		isTimerSuppressed = false; break;
		case LiveEventRewardKind.liveEventFreeStory: 			isTimerSuppressed = true; break;
		case LiveEventRewardKind.liveEventBonusStory:			isTimerSuppressed = true; break;		
		case LiveEventRewardKind.liveEventFreeAvatar:			isTimerSuppressed = false; break;
		}
	}

	/// <summary>
	/// Reverses the focus state. It puts the header and settings button back, shows the parent,
	/// restores the scale captured in Start, hides the playing tag, shows the hint and timer tags,
	/// and marks the item as closing and not opened.
	/// </summary>
	public void RestoreFromFocus(){
		uiHeader.SetParent( uiHeaderParent );
		settingsButtonHeader.SetActive( true );
		
		transform.parent.GetComponent< CanvasGroup >().alpha = 325f;
		transform.parent.gameObject.SetActive( true );	
		GetComponent< RectTransform >().localScale = OriginalScale;
		playingIconTag.gameObject.SetActive( false );	
		tagHint.gameObject.SetActive( true );	
		tagTimerEnd.gameObject.SetActive( true );
		IsClosing = true;
		isFocusOpened = false;
	}

	/// <summary>
	/// The hint kind is always stored. The icon is replaced only when both the target image and the
	/// new sprite exist, so a null icon keeps the current one, and OnLanguageChange then
	/// redraws. Exceptions are logged with a prefix.
	/// </summary>
	public void SetItemTag( StoryHintKind hintKind, Sprite icon )
	{
		try
		{
			hintState = hintKind;

			if ( null != itemTagIcon && null != icon )
			{
				itemTagIcon.sprite = icon;
			}

			OnLanguageChange();
		}
		catch ( Exception ex )
		{
			GameUtils.LogExceptionWithPrefix( ex );
		}
	}

	/// <summary>
	/// Re-enables the close button and hides the fade object, then refills the slots for
	/// currentAnthologyIndex and runs FadeSaveSlotsIn. Exceptions are logged.
	/// </summary>
	public void HideSaveSlotsAnimated(){
		try{	
			closeButton.interactable = true;
			saveSlotsFade.SetActive(false);
			saveSlotsItem.InitializeSlots ( currentAnthologyIndex );
			StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 362f, false));
			if ( Account.Instance2.IsUnlocked( 25 ) && HasOtherUnlockedChapter( Account.Instance2.FindEntryById( currentAnthologyIndex ) ) )
			{
				saveSlotsItem.ShowExpiredPassHint();
			}
		}
		catch ( Exception ex )
		{
			GameUtils.LogException3( ex );		
		}		
	}	
}
