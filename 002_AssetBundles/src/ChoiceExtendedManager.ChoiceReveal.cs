/*
 * Drives the story choice panel. PlayChoiceReveal picks a premium or standard sound and particle
 * reveal from the current checkpoint's reveal tier, starts a timed coroutine and posts an
 * analytics log. Character portraits come from CharacterRenderTexturePool and are tracked in two
 * pairs of parallel lists, playerCharacters/playerSlots and npcCharacters/npcSlots, which share
 * indexes; the clear and release methods either return a pooled slot or kill tweens and destroy
 * the object, then empty both lists together. Shop buttons are styled from sprites cached by
 * SetLoungeShopButtonSprites, with the premium prefab as fallback, and choice prices come from the
 * purchase kind, SKU and included flag on ChoiceSource, while picks are reported through
 * EventDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ChoiceExtendedManager 
    : MonoBehaviour
{
	//
	// Plays the reveal of the picked choice: premium checkpoints get the premium sound and particles,
	// everything else the standard ones. Afterwards the bundle step is logged.
	//
	private void PlayChoiceReveal()
	{
		// Both flags are cleared before any reveal starts; OnDisable also clears
		// arePopupHandlersRegistered, so the two places share this state.
		this.hasConfirmedChoice = false;
		this.arePopupHandlersRegistered = false;
		HideFadingChoice( false );

		// Premium only when revealTiers exists, the checkpoint is a valid index and its tier is
		// above 1. Example: tiers [1, 2] with checkpoint 1 gives 2 > 1, so premium; checkpoint 2
		// is out of range and a null list also falls to standard. The Count test keeps the indexer
		// from throwing.
		if( null != this.choiceSession.ChoiceSource.Costs
			&& this.choiceSession.GetCheckpoint() < this.choiceSession.ChoiceSource.Costs.Count
			&& this.choiceSession.ChoiceSource.Costs[ this.choiceSession.GetCheckpoint() ] > 1 )
		{
			// The && chain short-circuits: each later PlaySfx runs only when the one before
			// returned false, and the last-resort sound below plays only when all three failed.
			if( ! AudioManager.GetInstanceChecked().PlaySfxOptimized( "", true )
				&& ! AudioManager.GetInstanceChecked().PlaySfxOptimized( "", false )
				&& ! AudioManager.SharedInstance.PlaySfx( "UpdateAutoReadOnOffState" + Account.Instance2.GetActiveSlot().AnthologyIndex.ToString(), false ) )
			{
				AudioManager.GetInstance().PlaySfx( "ok", true );
			}
			// Both branches play the scale tween (PlayAnimation) of their AnimationScale
			// components.
			this.premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.premiumParticles.Play();
			RefreshLookPreview( true );
			// Both reveals wait through HidePanelAfterDelay,
			// each with its own delay value.
			StartCoroutine( HidePanelAfterDelay( 1913.0f ) );
		}
		else
		{
			if( ! AudioManager.SharedInstance.PlaySfxOptimized( "lobby", false )
				&& ! AudioManager.GetSnapshotInstance().PlaySfxOptimized( "ProfileItem2.ReapplyStoredPublicProfileTheme(): the stored theme ", false )
				&& ! AudioManager.GetSnapshotInstance().PlaySfx( "offerToken" + Account.Instance2.GetActiveEntry().AnthologyIndex.ToString(), true ) )
			{
				AudioManager.SharedInstance.PlaySfx( "daysshort", false );
			}
			this.standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.standardParticles.Play();
			RefreshLookPreview( true );
			StartCoroutine( HidePanelAfterDelay( 1996.0f ) );
		}

		// Logging sits in its own try, so a failure here is only logged and never undoes the
		// reveal that has already started; a null or empty bundleName skips the log.
		try
		{
			if( this.analytics != null && this.choiceSession.ChoiceSource != null && this.choiceSession.ChoiceSource.MapTarget != null && this.choiceSession.ChoiceSource.MapTarget.Length > 0 )
			{
				this.analytics.Body.LogEvent(this.choiceSession.ChoiceSource.MapTarget + "InitTopMatchDataLocal()" + this.choiceSession.GetCheckpoint().ToString());
			}
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3(e1);
		}
	}

	/// <summary>
	/// Records checkpoint 16 on the session, then dispatches the click event with 0. The other
	/// SelectChoiceN methods follow the same pattern; SelectChoice5 dispatches a different event
	/// name with 255.
	/// </summary>
	private void SelectChoice16()
    {
		this.choiceSession.OnCheckpointReached( 16 );
	    EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

	//
	// Takes a character slot from the render texture pool.
	// params: true for a player character, false for a non-player character.
	//
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlot( bool isPC )
	{
		// Returns null when no pool exists or when anything throws, so callers must accept a null
		// slot. The pool reference is cached in characterTexturePool, which the release methods
		// use later, and the pivot RectTransform is passed as both arguments.
		try
		{
			this.characterTexturePool = CharacterRenderTexturePool.GetInstance();
			if( null == this.characterTexturePool ) { return null; }
			RectTransform characterPivotRectTransform = characterPivot.GetComponent<RectTransform>();
			if( isPC )
			{
				return this.characterTexturePool.AcquirePlayerCharacter( characterPivotRectTransform, characterPivotRectTransform );
			}
			return this.characterTexturePool.AcquireNonPlayerCharacter( characterPivotRectTransform, characterPivotRectTransform );
		}
		catch( Exception e1 )
		{
			GameUtils.LogExceptionWithPrefix( e1 );
			return null;
		}
	}
	
	
	//
	// Removes the fading choice instance.
	//
	private void ClearOverlay()
	{
		// DOKill(true) completes the canvas group's tweens so they reach their end state before
		// the object is destroyed. Both fields are nulled even when nothing was there, so calling
		// this twice is harmless.
		if( null != this.fadingChoiceObject )
		{
			if( null != this.fadingCanvasGroup )
			{
				this.fadingCanvasGroup.DOKill( true );
			}
			UnityEngine.Object.Destroy( this.fadingChoiceObject );
		}
		this.fadingChoiceObject = null;
		this.fadingCanvasGroup = null;
	}
	
	
	void Start()
	{
		// Worked example: if CalculateNewScaleUtil returns 0.8, lerp is |1 - 0.8| = 0.2 after
		// clamping to 0..1, so a pivot on the right gets -100 and -10 and one on the left gets 100
		// and -10. The sign follows the side the pivot is anchored on.
		if( NarrowScreenScaler.ScreenIsTooNarrow( 850.0f )  &&  null != this.currencyPivot )
		{
			// Shuffle the currency off towards the side of the screen..
			float lerp = Mathf.Abs( 1.0f - NarrowScreenScaler.CalculateNewScaleUtil( 850.0f, AspectRatioPreset.aspectRatio225 ) );
			lerp = Mathf.Clamp01( lerp );
			
			if( this.currencyPivot.GetComponent<RectTransform>().anchoredPosition.x > 0.0f )
			{
				// Set to be on the right...
				LayoutHelper._SetLocalPosX( this.currencyPivot.GetComponent<RectTransform>(), -500.0f * lerp, -50.0f * lerp );
			}
			else
			{
				// Set to be on the left...
				LayoutHelper._SetLocalPosX( this.currencyPivot.GetComponent<RectTransform>(), 500.0f * lerp,  -50.0f * lerp );
			}
		}
	}
	
	//
	// Finds and destroys old NonPlayerCharacter instances.
	//
	private void ClearNonPlayerCharacters()
	{
		// The loop runs over npcCharacters.Count but also indexes npcSlots, so the two lists must
		// stay the same length. Entries with a pooled slot go through ReleaseEntryAt; the rest
		// have their tweens killed and are destroyed. Both lists are cleared only after the loop
		// so indexes stay valid while it runs.
		for( int i = 0; i < this.npcCharacters.Count; ++ i )
		{
			if( this.npcSlots[ i ] != null )
			{
				ReleaseEntryAt( i );
			}
			else if( null != this.npcCharacters[ i ] )
			{
				this.npcCharacters[ i ].GetComponent<CanvasGroup>().DOKill( false );
				this.npcCharacters[ i ].GetComponent<RectTransform>().DOKill( true );
				this.npcCharacters[ i ].DOKill( false ); // Begone tweens !!
				UnityEngine.Object.Destroy( this.npcCharacters[ i ].gameObject );
			} // else:if( null == this.npcCharacters[ i ] ) -- I.E. the character is already gone.
		}
		
		this.npcCharacters.Clear();
		this.npcSlots.Clear();
	}

	//
	// Shows a character of the choice in a player render slot.
	// On failure the slot is given back and stray character objects are removed.
	//
	private void ShowChoiceCharacter( bool isPC, int poolIndex, DialogEntry charData, TextAlignment alignment )
	{
		// AcquirePlayerSlot may return null, and ArrangeCharacter receives whatever came back.
		CharacterRenderTexturePool.CharacterSlot texturePoolIndex = AcquirePlayerSlot( true );
		try
		{
			ArrangeCharacter( texturePoolIndex, isPC, poolIndex, charData, alignment );
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
			// A slot that is already recorded in playerSlots is left for the clear methods to
			// release; only an untracked slot goes back to the pool here.
			if( null != this.characterTexturePool ) { if( texturePoolIndex != null ) { if( ! this.playerSlots.Contains( texturePoolIndex ) ) { this.characterTexturePool.ReleaseSlot( texturePoolIndex ); } } }
			// When no slot was obtained, PlayerCharacterManager children of the pivot that are not
			// in playerCharacters are destroyed. The loop walks backwards and stops at index 1, so
			// child 0 is never checked; the Checked variant goes down to 0.
			if( null == texturePoolIndex )
			{
				for( int kidIndex = this.characterPivot.transform.childCount - 1;  kidIndex >= 1;  -- kidIndex )
				{
					PlayerCharacterManager kidPCM = this.characterPivot.transform.GetChild( kidIndex ).GetComponent<PlayerCharacterManager>();
					if( null != kidPCM )
					{
						if( ! this.playerCharacters.Contains( kidPCM ) )
						{
							UnityEngine.Object.Destroy( kidPCM.gameObject );
						}
					}
				}
			}
			// The exception is rethrown after cleanup, so the caller still sees the failure.
			throw;
		}
	}
	
	/// <summary>
	/// Unlike AcquireCharacterSlot, this uses GetOrCreate and AcquirePlayerCharacter. It also
	/// returns null on a missing pool or on any exception, which is logged.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquirePlayerSlot( bool isPC )
	{
		try
		{
			this.characterTexturePool = CharacterRenderTexturePool.GetOrCreate();
			if( null == this.characterTexturePool ) { return null; }
			RectTransform characterPivotRectTransform = characterPivot.GetComponent<RectTransform>();
			if( isPC )
			{
				return this.characterTexturePool.AcquirePlayerCharacter( characterPivotRectTransform, characterPivotRectTransform );
			}
			return this.characterTexturePool.AcquireNonPlayerCharacter( characterPivotRectTransform, characterPivotRectTransform );
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
			return null;
		}
	}
	
	//
	// Caches the animation components and the resting position of the sliding panel.
	//
	private void CacheReferences()
	{
		// panelRestPosition is the baseline that GetSlidingPanelOffset subtracts from, so it must
		// be cached while the panel is at rest. DontDestroyOnLoad keeps this object alive across
		// scene loads.
		this.storyItemSlide = this.storyItemPivot.GetComponent<AnimationTranslation>();
		this.canvasGroupAlpha = this.GetComponent<AnimationCanvasGroupAlpha>();
		this.slidingPanelRect = this.slidingPanel.GetComponent<RectTransform>();
		this.panelRestPosition = this.slidingPanelRect.anchoredPosition;
		
		DontDestroyOnLoad( this.gameObject );
	}


	/// <summary>
	/// Sprites are taken from the values cached by SetLoungeShopButtonSprites first. Each one still
	/// missing is taken from the premium prefab: its Image sprite for normal, its pressed sprite
	/// for pressed. Without a normal sprite the button is left as it is.
	/// </summary>
	private void ApplyPremiumShopButtonStyle( GameObject buttonGameObject )
	{
		try
		{
			if( null == buttonGameObject ) { return; }

			Sprite shopSpriteNormal = defaultSprite;
			Sprite shopSpritePressed = alternateSprite;

			if( null == shopSpriteNormal || null == shopSpritePressed )
			{
				if( null != choicePremiumPrefab )
				{
					Image prefabImage = choicePremiumPrefab.GetComponent<Image>();
					Button prefabButton = choicePremiumPrefab.GetComponent<Button>();
					if( null == shopSpriteNormal && null != prefabImage )
					{
						shopSpriteNormal = prefabImage.sprite;
					}
					if( null == shopSpritePressed && null != prefabButton )
					{
						shopSpritePressed = prefabButton.spriteState.pressedSprite;
					}
				}
			}

			if( null == shopSpriteNormal )
			{
				GameUtils.LogDebugIfEnabled( "ChoiceExtendedManager - no shop button sprite (scene or ChoicePremium prefab), premium art kept" );
				return;
			}

			Image buttonImage = buttonGameObject.GetComponent<Image>();
			if( null != buttonImage )
			{
				buttonImage.sprite = shopSpriteNormal;
				// Sliced here; the standard variant uses Simple and is otherwise the same.
				buttonImage.type = Image.Type.Sliced;
			}

			Button button = buttonGameObject.GetComponent<Button>();
			if( null != button )
			{
				// SpriteState is a struct, so it is copied, edited and written back on the last
				// line. When no pressed sprite exists, the normal sprite fills highlighted,
				// pressed and selected. A null disabled sprite makes the disabled state show the
				// Image's own sprite under SpriteSwap.
				SpriteState spriteState = button.spriteState;
				spriteState.highlightedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.pressedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.selectedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.disabledSprite = null;
				button.transition = Selectable.Transition.SpriteSwap;
				button.spriteState = spriteState;
			}
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
		}
	}

	//
	// Finds and destroys old PlayerCharacter instances.
	//
	private void ClearPlayerCharacters()
	{
		// Same pattern as ClearNonPlayerCharacters, indexing playerSlots with playerCharacters'
		// indexes. The RectTransform tweens are killed without completing here.
		for( int i = 0; i < this.playerCharacters.Count; ++ i )
		{
			if( this.playerSlots[ i ] != null )
			{
				ReleasePlayerRenderSlot( i );
			}
			else
			{
				if( null != this.playerCharacters[ i ] )
				{
					this.playerCharacters[ i ].GetComponent<CanvasGroup>().DOKill( false );
					this.playerCharacters[ i ].GetComponent<RectTransform>().DOKill( false );
					this.playerCharacters[ i ].DOKill( false ); // Begone tweens !!
					UnityEngine.Object.Destroy( this.playerCharacters[ i ].gameObject );
				}
				// else:if( null == playerCharacters[ i ] ) -- I.E. the character is already gone.
			}
		}
		this.playerCharacters.Clear();
		this.playerSlots.Clear();
	}
	
	private void SelectChoice8()
    {
		this.choiceSession.OnCheckpointReached( 8 );
	    EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

	//
	// Gives the render slot of a non-player character back to the pool and forgets the character.
	// param: index of the character in the non-player lists of this class
	//
	private void ReleaseNonPlayerCharacterSlot( int poolIndex )
	{
		// Entries are set to null instead of being removed, so the indexes of the other characters
		// stay aligned. The clear loops then skip them.
		if( null != this.characterTexturePool && this.npcSlots[ poolIndex ] != null )
		{
			this.characterTexturePool.ReleaseSlot( this.npcSlots[ poolIndex ] );
		}
		this.npcSlots[ poolIndex ] = null;
		this.npcCharacters[ poolIndex ] = null;
	}

	private void SelectChoice19()
    {
		this.choiceSession.OnCheckpointReached( 19 );
	    EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

	private void SelectChoice5()
    {
		this.choiceSession.OnCheckpointReached( 5 );
	    EventDispatcher.Instance.Dispatch("importanttitle", 255f);
    }

	//
	// Caches the shop button sprites so premium entries created later still see them.
	//
	public void SetLoungeShopButtonSprites( Sprite normalSprite, Sprite pressedSprite )
	{
		// Either sprite may be null; the style methods then fall back to the premium prefab for
		// it.
		hasPendingSprites = true;
		defaultSprite = normalSprite;
		alternateSprite = pressedSprite;
	}

	//
	// Destruction clean up: Remove event listeners
	//
    void OnDisable()
    {
        // Removes the three event handlers and gives back the character render textures on every
        // disable.
        EventDispatcher.Instance.UnsubscribeC( "OnStoryChoiceClickConfimed", OnChoiceConfirmed );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryScreenChoiceExtendedManagerEnvironmentChangeComplete", ResetNavigationCooldown );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryScreenChoiceExtendedManagerLayerChangeComplete", ClearPendingConfirm );

		this.arePopupHandlersRegistered = false;
		ReleaseCharacterRenderTextures();
    }


	//
	// True when the screen point is over a UI element that handles events.
	//
    private bool IsPointerOverBlocker( UnityEngine.Vector2 screenPoint )
    {
	    // Without an EventSystem, the point counts as blocked.
	    if( null == UnityEngine.EventSystems.EventSystem.current ) { return true; }

		UnityEngine.EventSystems.PointerEventData pointerEventData = new UnityEngine.EventSystems.PointerEventData( UnityEngine.EventSystems.EventSystem.current );
		pointerEventData.position = screenPoint;
		List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll( 
			pointerEventData, 
			raycastResults );
		// Starts at 0, so the frontmost hit after RaycastAll's sort is checked too.
		// GetComponentInParent also finds handlers on ancestors, so a child of a button counts as
		// a hit.
		for( int i = 0; i < raycastResults.Count; ++ i )
		{
			if( null != raycastResults[ i ].gameObject )
			{
				if( null != raycastResults[ i ].gameObject.GetComponentInParent<UnityEngine.EventSystems.IEventSystemHandler>() )
				{
					// We hit something besides the background in the scene.
					return true;
				}
			}
		}
	    return false;
    }
	
	//
	// Dependency injection
	//
	public void SetCanProceedCheck( System.Func<bool> functionPointer )
	{
		// Stored as given, with no null check here.
		this.canProceedCheck = functionPointer;
	}
	
	private void ClearPlayerCharactersFromOne()
	{
	    // The loop starts at index 0, so every entry is released or destroyed before the Clear
	    // calls below empty both lists entirely.
	    for( int storyItemIndex = 0;  storyItemIndex < this.playerCharacters.Count;  ++ storyItemIndex )
	    {
		    if( this.playerSlots[ storyItemIndex ] != null )
		    {
			    ReleasePlayerRenderSlot( storyItemIndex );
		    }
		    else
		    {
			    if( null != this.playerCharacters[ storyItemIndex ] )
			    {
				    this.playerCharacters[ storyItemIndex ].GetComponent<CanvasGroup>().DOKill( false );
				    this.playerCharacters[ storyItemIndex ].GetComponent<RectTransform>().DOKill( true );
				    this.playerCharacters[ storyItemIndex ].DOKill( true ); // Begone tweens !!
				    UnityEngine.Object.Destroy( this.playerCharacters[ storyItemIndex ].gameObject );
			    }
				// else:if( null == playerCharacters[ i ] ) -- I.E. the character is already gone.
		    }
	    }
	    this.playerCharacters.Clear();
	    this.playerSlots.Clear();
	}
	
    private bool IsSlidingPanelButtonAvailable()
    {
	    // Available only when the button exists, its own GameObject is active and it is
	    // interactable.
	    return this.slidingPanelButtonShow != null && this.slidingPanelButtonShow.gameObject.activeSelf && this.slidingPanelButtonShow.interactable;
    }

	private void SelectChoice7()
    {
		this.choiceSession.OnCheckpointReached( 7 );
	    EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

	private void ApplyStandardShopButtonStyle( GameObject buttonGameObject )
	{
		try
		{
			if( null == buttonGameObject ) { return; }

			Sprite shopSpriteNormal = defaultSprite;
			Sprite shopSpritePressed = alternateSprite;

			if( null == shopSpriteNormal || null == shopSpritePressed )
			{
				if( null != choicePremiumPrefab )
				{
					Image prefabImage = choicePremiumPrefab.GetComponent<Image>();
					Button prefabButton = choicePremiumPrefab.GetComponent<Button>();
					if( null == shopSpriteNormal && null != prefabImage )
					{
						shopSpriteNormal = prefabImage.sprite;
					}
					if( null == shopSpritePressed && null != prefabButton )
					{
						shopSpritePressed = prefabButton.spriteState.pressedSprite;
					}
				}
			}

			if( null == shopSpriteNormal )
			{
				// Same fallback rules as ApplyPremiumShopButtonStyle, but the image type is Simple
				// and the debug message differs.
				GameUtils.LogDebugIfEnabled( "OnPurchasingViewLeave" );
				return;
			}

			Image buttonImage = buttonGameObject.GetComponent<Image>();
			if( null != buttonImage )
			{
				buttonImage.sprite = shopSpriteNormal;
				buttonImage.type = Image.Type.Simple;
			}

			Button button = buttonGameObject.GetComponent<Button>();
			if( null != button )
			{
				SpriteState spriteState = button.spriteState;
				spriteState.highlightedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.pressedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.selectedSprite = ( null != shopSpritePressed ) ? shopSpritePressed : shopSpriteNormal;
				spriteState.disabledSprite = null;
				button.transition = Selectable.Transition.SpriteSwap;
				button.spriteState = spriteState;
			}
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
		}
	}
	
    private bool IsInputDataValid()
    {
	    // Invalid when the session or its source is missing, or when ids exist and there are more
	    // choices than ids. Example: 3 ids and 4 choices fails, while 0 ids passes with any number
	    // of choices because the count test is skipped.
	    if( null == this.choiceSession || null == this.choiceSession.ChoiceSource )
	    {
		    GameUtils.LogDebugIfOn( "ERROR: ChoiceExtendedManager.InputDataIsValid() - step.choiceMeta is null." );
		    return false;
	    }
	  
	    if( this.choiceSession.ChoiceSource.ChoiceOptions.Count > 0  &&  this.choiceSession.Choices.Count > this.choiceSession.ChoiceSource.ChoiceOptions.Count )
	    {
		    GameUtils.LogDebugIfOn( "ERROR: ChoiceExtendedManager.InputDataIsValid() - choices count is greater than assetList count." );
		    return false;
	    }
	    
	    return true;
    }
    
	//
	// Shows a character of the choice in a player render slot.
	// On failure the slot is given back and every stray character object is removed.
	//
	private void ShowChoiceCharacterChecked( bool isPC, int poolIndex, DialogEntry charData, TextAlignment alignment )
	{
		CharacterRenderTexturePool.CharacterSlot texturePoolIndex = AcquirePlayerSlot( true );
		try
		{
			ArrangeCharacter( texturePoolIndex, isPC, poolIndex, charData, alignment );
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
			if( null != this.characterTexturePool ) { if( texturePoolIndex != null ) { if( ! this.playerSlots.Contains( texturePoolIndex ) ) { this.characterTexturePool.ReleaseSlot( texturePoolIndex ); } } }
			if( null == texturePoolIndex )
			{
				for( int kidIndex = this.characterPivot.transform.childCount - 1;  kidIndex >= 0;  -- kidIndex )
				{
					PlayerCharacterManager kidPCM = this.characterPivot.transform.GetChild( kidIndex ).GetComponent<PlayerCharacterManager>();
					if( null != kidPCM )
					{
						if( ! this.playerCharacters.Contains( kidPCM ) )
						{
							UnityEngine.Object.Destroy( kidPCM.gameObject );
						}
					}
				}
			}
			throw;
		}
	}

	//
	// How far the sliding panel has moved from its resting position.
	//
	public Vector3 GetSlidingPanelOffset()
	{
		if( null == this.slidingPanelRect )
		{
			return Vector3.zero;
		}
		
		// Rest minus current position, so a panel that moved 100 units right gives x = -100. With
		// a parent, TransformVector converts the offset to world space, applying scale and
		// rotation but not position. Each branch uses its own z value.
		Vector3 vectorDifference1 = this.panelRestPosition - this.slidingPanelRect.anchoredPosition;
		if( null == this.slidingPanelRect.parent )
		{
			return new Vector3( vectorDifference1.x, vectorDifference1.y, 680.0f );
		}
		return this.slidingPanelRect.parent.TransformVector( new Vector3( vectorDifference1.x, vectorDifference1.y, 1703.0f ) );
	}
	
	//
	// Store purchases (kind 3) show the store price, currency purchases (kinds 0-2) show
	// the currency amount with its marker; included or free looks show the free label.
	//
	private void ApplyChoiceCostDisplay( ChoicePremiumManager premiumManagerVariable, int choiceIndex )
	{
		try
		{
			if( null == premiumManagerVariable ) { return; }
		
			// Kind 3 uses the store price of the SKU; kinds 0 to 2 read the shop ref as an integer
			// currency amount. Any other kind sets no display, and any exception is logged with
			// the display left unchanged.
			int shopKind = choiceSession.ChoiceSource.GetShopCurrencyChecked( choiceIndex );
			string sku = choiceSession.ChoiceSource.GetShopSkuOrEmpty( choiceIndex );
			if( shopKind == 3 )
			{
				// For kind 3 the order is: included shows only the marker, an available option
				// shows the localized free text plus the marker, otherwise the store price plus
				// the marker is shown, or an empty display when no price resolves.
				if( choiceSession.ChoiceSource.IsShopRefEmpty( choiceIndex ) )
				{
					premiumManagerVariable.SetCustomCostDisplay( AppConfig.Asset5EmojiIndex0, costDisplayPosition, false );
				}
				else if( IsOptionAvailable( sku ) )
				{
					premiumManagerVariable.SetCustomCostDisplay( LocalizationManager2.Instance.GetLocalizedText( "skinshopfree" ) + AppConfig.Asset5EmojiIndex0, costDisplayPosition, false );
				}
				else
				{
					string localizedPriceText = GetShopLocalizedPrice( sku );
					if( localizedPriceText.Length == 0 )
					{
						GameUtils.LogDebugIfEnabled( "ChoiceExtendedManager - IAP shop look without a resolvable price (sku:" + sku + "), cost hidden" );
						premiumManagerVariable.SetCustomCostDisplay( "", costDisplayPosition, false );
					}
					else
					{
						premiumManagerVariable.SetCustomCostDisplay( localizedPriceText + AppConfig.Asset5EmojiIndex0, costDisplayPosition, false );
					}
				}
			}
			else if( shopKind >= 0 && shopKind <= 2 )
			{
				// Kind 0 keeps the Index6 marker, while 1 and 2 switch to Index7 and Index8.
				string currencyMarker = AppConfig.Asset5EmojiIndex6;
				if( shopKind == 1 )
				{
					currencyMarker = AppConfig.Asset5EmojiIndex7;
				}
				else if( shopKind == 2 )
				{
					currencyMarker = AppConfig.Asset5EmojiIndex8;
				}
				string secondarySku = choiceSession.ChoiceSource.GetShopSkuOrEmpty( choiceIndex );
				string shopRef = choiceSession.ChoiceSource.GetShopRefOrEmpty( choiceIndex );
				bool priceIncludedInCurrency = choiceSession.ChoiceSource.IsShopRefEmpty( choiceIndex );
				// With a secondary SKU, the marker is replaced by GetLabelForIndex whenever the
				// price is included or that SKU's store price resolves. Otherwise only the debug
				// log notes it, and the plain currency marker stays.
				if( secondarySku.Length > 0  &&  ( priceIncludedInCurrency  ||  GetShopLocalizedPrice( secondarySku ).Length > 0 ) )
				{
					// The buyer pays with the currency amount and with the store's own price -- both go on the look.
					currencyMarker = GetLabelForIndex( shopKind );
				}
				else if( secondarySku.Length > 0 )
				{
					GameUtils.LogDebugIfEnabled( "ChoiceExtendedManager - dual-payment look without a resolvable store price (sku:" + secondarySku + "), currency price only" );
				}
				// Included shows only the marker; an available secondary option shows the free
				// text. Otherwise the shop ref is parsed as an amount: "150" shows "150" plus the
				// marker, and text that is not a number or is negative hides the cost.
				if( priceIncludedInCurrency )
				{
					premiumManagerVariable.SetCustomCostDisplay( currencyMarker, costDisplayPosition, false );
				}
				else if( secondarySku.Length > 0  &&  IsOptionAvailable( secondarySku ) )
				{
					premiumManagerVariable.SetCustomCostDisplay( LocalizationManager2.Instance.GetLocalizedText( "skinshopfree" ) + AppConfig.Asset5EmojiIndex0, costDisplayPosition, false );
				}
				else
				{
					int shopPriceValue = -1;
					if( ! int.TryParse( shopRef, out shopPriceValue )  ||  shopPriceValue < 0 )
					{
						GameUtils.LogDebugIfEnabled( "ChoiceExtendedManager - special-currency shop look without a price (ref:" + shopRef + "), cost hidden" );
						premiumManagerVariable.SetCustomCostDisplay( "", costDisplayPosition, false );
					}
					else
					{
						premiumManagerVariable.SetCustomCostDisplay( shopPriceValue.ToString() + currencyMarker, costDisplayPosition, false );
					}
				}
			}
		}
		catch( Exception e1 )
		{
			GameUtils.LogException3( e1 );
		}
	}
	
	//
	// True for store purchases (kind 3) and for currency purchases (kinds 0-2),
	// unless a currency purchase is not included and its price is zero.
	//
	private bool IsChoiceFree( int choiceIndex )
	{
		// Worked cases: kind 1, not included, ref "0" returns false; ref "25" or a non-numeric ref
		// returns true; an included price returns true; kind 5 or -1 returns false.
		int shopKind = choiceSession.ChoiceSource.GetShopCurrencyChecked( choiceIndex );
		if( shopKind == 3 )
		{
			return true;
		}
		if( shopKind >= 0  &&  shopKind <= 2 )
		{
			if( choiceSession.ChoiceSource.IsShopRefEmpty( choiceIndex ) )
			{
				return true;
			}
			int shopPriceValue = -1;
			if( int.TryParse( choiceSession.ChoiceSource.GetShopRefOrEmpty( choiceIndex ), out shopPriceValue )  &&  shopPriceValue == 0 )
			{
				return false;
			}
			return true;
		}
		return false;
	}
}
