/*
 * Drives one story chapter: it holds the loaded Ink story, the chapter save and the lists of
 * environments and avatars, and other parts of the scene call its handlers through events and
 * popups. Text the player types is read from the event dispatcher and written into the active
 * story save or into an Ink variable, and then the waiting dialog step is advanced. Ending a
 * chapter marks the save completed, applies it to the account, saves the Ink state and copies stat
 * values for the reward scene. Static helpers decide whether a premium choice is free. Other
 * handlers hide or restore the scene around other screens and place or flip characters by object
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ink.Runtime;

using DG.Tweening;

//Backend operations
using SimpleJSON;

//Coordinating the story interface and the environment game desktop in the story
//Checks current chapter and passes choices between the interface and the desktop
//When a reward or transition to anothe story happens, it calls to the appropiate interface page/scene
public partial class SceneStoryManager : MonoBehaviour 
{

	public static int consumeEnergyBackendOperationResult = -1;

	public static bool inkInterpretingIsPaused = false;

	/// <summary>
	/// Compared with the whole choice data string in PremiumChoicePurchased.
	/// </summary>
	public static List<string> freePremiumChoicesFallback = new List<string>();
	/// <summary>
	/// Compared with the step id parsed from the choice data in PremiumChoicePurchased.
	/// </summary>
	public static List<int> freePremiumChoices = new List<int> ();
	public static int loungePremiumChoicesHistoryState = 0;
	static List<int> LoungeOverflowChoices = new List<int> ();

	public static JSONArray achievements = new JSONArray ();
	public static int achievementSyncReward = 0;

	public static int premiumChoiceBackendOperationResult = 0;

	public static int premiumChoiceBackendOperationResult2 = 0;

	public static string premiumChoiceBackendOperationResultKey = "";
	public static string chapterSecurityKey = "";
	public static List<string> choiceSecurityKeyList = new List<string>();
	public static List<string> choiceSecurityIdList = new List<string>();
	public static float choiceDecisionTime = 0;
	public static bool anyChapterCompleted = false;
	public static int premiumChoiceManInTheMiddleAttack = 0;
	public static string localizedLine = "";
	public static string localizedChoice = "";
	static readonly IntParseRules eligibilityFilter = new IntParseRules();

	public static bool ConsumePremiumItem(ContentNode premiumItem, bool outfitDiscount, int loungeSceneIndex)
	{
		// Returns true as soon as one label after the first is not free per
		// PremiumChoicePurchased; an empty list or all-free labels give false.
		List<string> premiumChoosablesNameIDList = premiumItem.CollectLabelsAfterFirst ();
		for (int i = 0; i < premiumChoosablesNameIDList.Count; ++i) 
		{
			if(!PremiumChoicePurchased (premiumChoosablesNameIDList[i], outfitDiscount, loungeSceneIndex))
			{
				return true;
			}
		}
		return false;
	}

	private static bool LoungeMappingGateReachedFreeCheck (int loungeSceneIndex, int mappingCriteriaIndex)
	{
		// Same gate check as the history variant, but the story comes from ResolveCurrentStory
		// instead of GetCurrentStory2.
		return SceneStoryManager.LoungeMappingGateReached (Account.Instance2.ResolveCurrentStory(), loungeSceneIndex, mappingCriteriaIndex);
	}

	//Stores the current music track and plays it if no music is playing
	void ResumeCorrectTrack()
	{
		// The track is stored before it is played, so later reads of musicTrack match what is
		// playing.
		Account.Instance2.GetActiveStory2(-1).Body.EyeStyle = EventDispatcher.Instance.GetStringData();
		AudioManager.ResolveInstance().PlayMusicIfIdle(Account.Instance2.GetActiveStory2(-1).Body.EyeStyle, 868f);
	}

	//Releases the animation packs of mapped looks that are fully covered by an npc choice
	void ReleaseMappedNpcLooks(StoryStepChoiceMeta choiceMeta)
	{
		try
		{
			// Only npc choices can release looks; any other category leaves the mapped looks
			// unchanged.
			if (choiceMeta == null || choiceMeta.category != StoryStepChoiceMeta.AssetCategory.npc)
			{
				return;
			}
			var storyBody = Account.Instance2.GetActiveStory2(-1).Body;
			if (storyBody.LobbyAssetNames.Count == 0)
			{
				return;
			}
			// Iterating backwards keeps the remaining indices valid if RemoveMappedLook shrinks
			// mappedLookNames during the loop.
			for (int i = storyBody.LobbyAssetNames.Count - 1; i >= 0; --i)
			{
				string lookName = storyBody.LobbyAssetNames[i];
				NameRegistry lookNames = AssetsManager.Instance2.lobbyDataAsset.GetCharacterLoader().FindCharacter(lookName, LoungeDataLoader.GetAnthologyIndexOnScreen());
				int coveredAssets = 0;
				for (int j = 0; j < choiceMeta.Assets.Count; ++j)
				{
					string assetName = choiceMeta.Assets[j].Label;
					string mappedName = storyBody.LookupText(assetName);
					// An asset counts as covered when its raw or mapped name equals the look, or
					// when the character registry for the look lists either name.
					if (lookName.Equals(assetName) || lookName.Equals(mappedName) ||
						(lookNames != null && (lookNames.ContainsName(assetName) || lookNames.ContainsName(mappedName))))
					{
						coveredAssets++;
					}
				}
				// Release needs at least two assets, all covered. For example, two assets that
				// both match give 2 == 2 and the look is released, while a single-asset choice
				// never releases one.
				if (choiceMeta.Assets.Count >= 2 && coveredAssets == choiceMeta.Assets.Count)
				{
					// The pack name is read before RemoveMappedLook, because the look may no
					// longer resolve afterwards.
					string lookPackName = storyBody.LookupValue(lookName);
					storyBody.RemoveKeyedValue(lookName);
					ReleaseSuperMappedLookNpcAnimationPacks(lookPackName);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	void ReloadChapter()
	{
		StartCoroutine (StoryExitRoutine (false, true));
	}

	void SelectLiteMode()
	{
		// Switches to the lite variant, logs the selection and then shows the parental cards
		// warning.
		Account.Instance2.SetSyncState (BuildVariant.lite);
		FirebaseAnalyticsManager.ResolveInstance ().LogSceneEvent (false, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.d0Ret.ToString(), AnalyticsEventId.d0CliLobby.ToString(), false, false);
		ShowParentCardsWarning ();
	}

	void ShowAdFailedPopup()
	{
		isAdPending = false;
		CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("adserrorbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupIncentAd2Failed, 0f, 28);
	}

	private static bool LoungeMappingGateReachedHistoryCheck (int loungeSceneIndex, int mappingCriteriaIndex)
	{
		return SceneStoryManager.LoungeMappingGateReached (Account.Instance2.GetCurrentStory2(), loungeSceneIndex, mappingCriteriaIndex);
	}

	void CheckForbidTools()
	{
		// When the balance setting is on or flag 16 is already set, an informational popup appears
		// whose buttons both restart the app; its text depends on PlatformChecks.IsDisabledFlag.
		if (GameBalance.Instance.IsEgssSet () || Account.Instance2.IsStoryFlagSet (16)) 
		{
			if (PlatformChecks.IsDisabledFlag ()) 
			{
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
					LocalizationManager2.Instance.GetLocalizedText("lightmodebtn0")
					+ " (" + LocalizationManager2.Instance.GetLocalizedText("ontitle").ToLower() + ")",
					LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody1"),
					LocalizationManager2.Instance.GetLocalizedText("ok"),
					RestartAppAfterPrompt, RestartAppAfterPrompt, UiScreenId.popupSignInSuccess, 0.2f, 28);
			} 
			else 
			{
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
					LocalizationManager2.Instance.GetLocalizedText("lightmodebtn1")
					+ " (" + LocalizationManager2.Instance.GetLocalizedText("ontitle").ToLower() + ")",
					LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody2"),
					LocalizationManager2.Instance.GetLocalizedText("ok"),
					RestartAppAfterPrompt, RestartAppAfterPrompt, UiScreenId.popupSignInSuccess, 0.2f, 28);
			}
		}
		else
		{
			// First offer: the player picks lite or high quality, and closing the popup counts as
			// high quality.
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(
				LocalizationManager2.Instance.GetLocalizedText("lightmodetitle"),
				LocalizationManager2.Instance.GetLocalizedText("lightmodeintrobody"),
				LocalizationManager2.Instance.GetLocalizedText("lightmodebtn0"),
				LocalizationManager2.Instance.GetLocalizedText("lightmodebtn1"),
				SwitchToLiteMode, SelectFullVersion, 
				SelectFullVersion, UiScreenId.popupTools, 0.15f, 28);
			
			// Sets the same flag 16 tested above, so later calls take the informational branch.
			Account.Instance2.AddToBucket (16);
		}
	}

	float checkCurrentLocalizationInLine()
	{
		try
		{
			// Each line must be longer than 12 characters, so the Substring calls that drop the
			// last character below cannot get a negative length.
			if(PendingChapterName.Length > 12 && PendingAvatarName.Length > 12 && chapterEndIndex>0)
			{
				string issueLocalizedInkLine = PendingAvatarName;
				string issueInkLine = PendingChapterName;
				// Removes line breaks and escapes double quotes so the line matches the escaped
				// form expected in PendingSceneName.
				issueInkLine = issueInkLine.Replace("\n", "").Replace("\r", "").Replace("\"", "\\\"");
				issueInkLine = issueInkLine.Substring(0, issueInkLine.Length - 1);
				issueLocalizedInkLine = issueLocalizedInkLine.Replace("\n", "").Replace("\r", "").Replace("\"", "\\\"");
				issueLocalizedInkLine = issueLocalizedInkLine.Substring(0, issueLocalizedInkLine.Length - 1);
				int issueLastPositionIntended = PendingSceneName.IndexOf(issueInkLine);
				int issueLastPositionLocalized = PendingSceneName.IndexOf(issueLocalizedInkLine);
				// A miss is retried with commas and parentheses replaced by the Arabic comma and
				// angle brackets, which catches text in that script.
				if(issueLastPositionIntended < 0)
				{
					issueInkLine = issueInkLine.Replace(",", "،");
					issueInkLine = issueInkLine.Replace("(", "〈");
					issueInkLine = issueInkLine.Replace(")", "〉");
					issueLastPositionIntended = PendingSceneName.IndexOf(issueInkLine);
				}
				if(issueLastPositionLocalized < 0)
				{
					issueLocalizedInkLine = issueLocalizedInkLine.Replace(",", "،");
					issueLocalizedInkLine = issueLocalizedInkLine.Replace("(", "〈");
					issueLocalizedInkLine = issueLocalizedInkLine.Replace(")", "〉");
					issueLastPositionLocalized = PendingSceneName.IndexOf(issueLocalizedInkLine);
				}
				// The fallback pair is used only when both lines of the first pair are missing; it
				// requires more than 24 characters and leaves quotes unescaped.
				if (issueLastPositionIntended < 0 && issueLastPositionLocalized < 0 && 
					PendingVoiceOverName.Length > 24 && PendingMusicName.Length > 24)
				{
					issueLocalizedInkLine = PendingMusicName;
					issueInkLine = PendingVoiceOverName;
					issueInkLine = issueInkLine.Replace("\n", "").Replace("\r", "");
					issueInkLine = issueInkLine.Substring(0, issueInkLine.Length - 1);
					issueLocalizedInkLine = issueLocalizedInkLine.Replace("\n", "").Replace("\r", "");
					issueLocalizedInkLine = issueLocalizedInkLine.Substring(0, issueLocalizedInkLine.Length - 1);
					issueLastPositionIntended = PendingSceneName.IndexOf(issueInkLine);
					issueLastPositionLocalized = PendingSceneName.IndexOf(issueLocalizedInkLine);
					if(issueLastPositionIntended < 0)
					{
						issueInkLine = issueInkLine.Replace(",", "،");
						issueInkLine = issueInkLine.Replace("(", "〈");
						issueInkLine = issueInkLine.Replace(")", "〉");
						issueLastPositionIntended = PendingSceneName.IndexOf(issueInkLine);
					}
					if(issueLastPositionLocalized < 0)
					{
						issueLocalizedInkLine = issueLocalizedInkLine.Replace(",", "،");
						issueLocalizedInkLine = issueLocalizedInkLine.Replace("(", "〈");
						issueLocalizedInkLine = issueLocalizedInkLine.Replace(")", "〉");
						issueLastPositionLocalized = PendingSceneName.IndexOf(issueLocalizedInkLine);
					}
				}
				// Both positions must be above zero, so a match at index 0 is rejected, and they
				// must lie within 4096 characters of each other.
				if(issueLastPositionIntended > 0 && issueLastPositionLocalized>0 && Mathf.Abs(issueLastPositionLocalized-issueLastPositionIntended)<4096)
				{
					PendingChapterName="";PendingVoiceOverName="";
					if(issueLastPositionIntended <= chapterEndIndex && issueLastPositionLocalized <= chapterEndIndex)
					{
						// The positions are averaged with integer division before the float
						// division. For example, 301 and 500 with chapterEndIndex 1000 give
						// 400/1000 = 0.4.
						float foundCorrectLocalizationLine = (float)((issueLastPositionIntended+issueLastPositionLocalized)/2)/(float)chapterEndIndex;
						// A stored ratio of 1 or less is always replaced; a larger stored ratio is
						// only replaced by a value above both 1 and itself.
						if(Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth > 1f)
						{
							if(foundCorrectLocalizationLine > 1f && foundCorrectLocalizationLine > Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth)
							{
								Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth = foundCorrectLocalizationLine;
							}
						}
						else
						{
							Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth = foundCorrectLocalizationLine;
						}
					}
				}
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}
		// Returns the stored ratio even when nothing matched or an exception was logged.
		return Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth;
	}

	//Process the user action when a speaker avatar is tapped (page up)
	public void OnAvatarClick() 
	{
		// Taps are ignored while a save is in flight; the flag is set before the coroutine starts,
		// so a double tap starts only one save.
		if (IsChapterLoadPending) 
		{
			return;
		}
		IsChapterLoadPending = true;
		StartCoroutine (AvatarScreenDownloadRoutine ());
	}

	void AdvanceLastEntry()
	{
		ScreenOverlay.PeekLastEntry().Advance(1379f, 0);
	}

	//Update the stats interface header
	void UpdateStorySceneData()
	{
		// Top match data is refreshed first, then the save is handed to the header before the
		// stats row is rebuilt from it.
		UpdateTopMatchData ();
		//Sets this story save in the interface
		storyInterfaceHeaderManager.SetCurrentStorySave (storyProgress);

		//Update stats header
		storyInterfaceHeaderManager.UpdateStatsData (BuildStatVariableEntries(), statsIcons);
	}

	//Initial handling header interface
	void NowUpdateHeaderInterface()
	{
		if(null != storyInterfaceHeaderManager)
		{
			// Resets the disappear, fast-forward and blur state before the header is shown with no
			// delay.
			ApplyDisappearState ();
			ResetFastForwardState ();
			EnableVfxBlur ();
			storyInterfaceHeaderManager.Show(0f);
		}
	}

	void MainMenu()
	{
	}

	//Stores the text read from the player input in the active story
	void StoreReadInputValue()
	{
		// Null input or no active story leaves the save unchanged.
		string inputValue = EventDispatcher.Instance.GetStringData();
		if (inputValue != null && Account.Instance2.GetActiveStory2(-1) != null)
		{
			Account.Instance2.GetActiveStory2(-1).Body.ToggleEntry(inputValue, false);
		}
	}

	void ApplySpeakerScale(string avatarID, float scale)
	{
		// The avatar id is turned into an object name through the scene mapping, and environments
		// are matched on that name.
		string speakerAvatarIDInString = storyProgress.Body.ResolveItemAlias (avatarID);
		// Every matching front environment gets the secondary x scale.
		for (int i = 0; i < frontEnvironments.Count; ++i) 
		{
			if (frontEnvironments [i].gameObject.name.Equals (speakerAvatarIDInString))
			{
				frontEnvironments [i].Flip (scale);
			}
		}
		for (int i = 0; i < environments.Count; ++i) 
		{
			if (environments [i].gameObject.name.Equals (speakerAvatarIDInString))
			{
				// Only the first matching back environment is flipped; the debug line is logged
				// whenever no back environment matches, even if a front one did.
				environments [i].Flip (scale);
				return;
			}
		}
		GameUtils.LogDebugLineIfEnabled("" + speakerAvatarIDInString + "fruidres2");
	}

	void HideStoryScene()
	{
		// Turns off canvases, cameras and the offscreen character render.
		DisableAllCanvases ();
		DeactivateAllCameras ();
		HideOffscreenCharacterRender ();
	}

	//Stores the player's read input in the story variable of the current dialog step
	void ApplyReadInputChoice()
	{
		string framesChapterID = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
		var inputSettings = ScreenOverlay.FindLastDialogReadStep().GetInputSettings();
		string inputValue = null;
		// The filtered text is used only if it has more than one character, so "A" falls through
		// to the placeholder. With no placeholder either, the value stays null.
		if(framesChapterID!=null && framesChapterID.Length > 1)
		{
			inputValue = framesChapterID;
		}
		else if(DialogReadInputManager.GetPlaceholderText() != null && DialogReadInputManager.GetPlaceholderText().Length > 0)
		{
			inputValue = DialogReadInputManager.GetPlaceholderText();
		}

		// Only variables the Ink story already declares are written; unknown names are skipped,
		// but the step is still advanced.
		if(inkStory.variablesState[inputSettings.variableValue]!=null)
		{
			if(inputSettings.ParseContentTypeStory() == NumberFormat.integer)
			{
				// Integer variables get the parsed number, or the fixed value 123456 when there is
				// no input.
				StoryVariables.SetNumberVariable(inputSettings.variableValue, inputValue != null ? GameUtils.ParseIntOrDefault(inputValue) : 123456);
			}
			else
			{
				inkStory.variablesState[inputSettings.variableValue] = inputValue != null ? inputValue : "error";
			}
		}

		ApplyDisappearState ();

		//Hide interface if available
		if (null != storyInterfaceHeaderManager) 
		{
			storyInterfaceHeaderManager.Hide();
		}

		// Moves the waiting read step on after the variable is written, so the story continues
		// with the new value.
		ScreenOverlay.FindLastDialogReadStep().Advance(0f, 1);
	}

	//End story chapter
	public void LoadRewardScene ()
	{
		//Save the chapter completed
		storyProgress.MarkAsCompleted ();

		if (null != storyInterfaceHeaderManager) 
		{
			storyInterfaceHeaderManager.HideInterfaceUndoButton();
		}

		anyChapterCompleted = true;

		//Refresh ads cache in between stories, so they are already in cache on next loads
		AdsManagerLP.Instance.RefreshAdUnits();

		//Unregister from activity manager
		ApplicationFocusManager.Deactivate();

		Account.Instance2.ApplyStoryProgress(storyProgress, 0);

		isBackRequested = true;
		Account.Instance2.GetActiveStory2(-1).Body.CanvasWidth = 1f;
		// Clearing the active anthology index to -1 means no anthology stays selected after the
		// chapter.
		Account.Instance2.ActiveAnthologyIndex = -1;

		//Set current story save to open reward scene afterwards
		SceneRewardManager.storyHeader = storyHeader;

		//Save story state and refresh stats
		SaveStoryState();
		// The Ink state is saved, then stat variables are refreshed, so the copy below reads
		// current values.
		RefreshStatVariables ();

		//Update stats respectice of current story
		//Player stats
		for (int i = 0; i < anthology.header.inkStatVariables.Count; ++i) 
		{
			if (StoryVariables.HasVariableNonNull(anthology.header.inkStatVariables[i])) 
			{
				SceneRewardManager.stats [i] = characterSlots [i].Value();
			} 
			else 
			{
				SceneRewardManager.stats [i] = anthology.header.inkStatVariablesDefaultValues [i];
			}
		}

		//Report first day chapter end
		if (Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount) 
		{
			FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(),
				AnalyticsEventId.d1ChaptEnd.ToString(), true, false);	
		}

		if (null != storyInterfaceHeaderManager) 
		{
			storyInterfaceHeaderManager.Hide();
		}

		// The asset retry runs last, after the save and the stats for the reward scene are in
		// place.
		RetryDownloadAssets ();
	}

	//Returns the localized image asset name if such an asset exists
	private string CheckCurrentImageAssetReal (string imageAssetName)
	{
		try 
		{
			// Every check that fails returns the original name, so callers always get a usable
			// name.
			if (imageAssetName == null || imageAssetName.Length == 0) 
			{
				return imageAssetName;
			}

			string imageAssetNameLocalized = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias (imageAssetName);
			if (imageAssetNameLocalized == null || imageAssetNameLocalized.Length == 0 || imageAssetNameLocalized.Equals (imageAssetName)) 
			{
				return imageAssetName;
			}

			//Checks if the localized name is available as an asset
			if (null == AssetLookup.FindStoryNpc (imageAssetNameLocalized, "Asset bundle load operation failed during parallel mode."))
			{
				return imageAssetName;
			}

			//Returns the modified asset title if the filtered title is an image asset
			return imageAssetNameLocalized;
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			return imageAssetName;
		}
	}

	//Custom wardrobe settings of the current story, if any
	private CustomWardrobeSettings GetActiveCustomWardrobeSettings()
	{
		try
		{
			// The index is checked against the settings count; a negative index throws, is logged
			// and gives null.
			if (storyProgress != null && null != anthology && anthology.header.HasCustomWardrobe() && storyProgress.Body.WardrobeIndex < anthology.header.customWardrobeSettings.Count)
			{
				return anthology.header.customWardrobeSettings[storyProgress.Body.WardrobeIndex];
			}
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}
		return null;
	}

	//Restores the story scene when the story screen is on top again
	private void OnStoryScreenResumed()
	{
		// Restores nothing unless the story screen is back on top of the stack.
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.ResumeEvents();
		}
		EnableCanvases ();
		ActivateCameras ();
		ShowPlayerRenderTexture ();
		NowUpdateHeaderInterface ();
		// An environment step that is waiting for the remove-ads offer response is moved on after
		// the offer screen closes.
		if(ScreenOverlay.GetLastEntry().GetStep().Type == CutsceneStep.CommandType.environmentSet &&
			ScreenOverlay.GetLastEntry().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.waitingForRemoveAdsOfferResponse)
		{
			ScreenOverlay.GetLastEntry().Advance(0f, 1);
		}
		ResumeVideoLayers ();
		ResumeAudio ();
		if (isEnergyPurchase)
		{
			ShowRateGamePopup ();
		}
		ClearStoryFlags ();
		// Reopens the passes popup when the purchasing screen asked for it on leaving.
		if (PassesItem.reopenOnPurchasingScreenLeft)
		{
			ShowGamePassesPopup ();
		}
	}

	BundleViewHolder GetAvatarByTag(DialogEntry dialogEntry)
	{
		// Returns the first holder whose target's PlayerCharacterManager equals the entry, or null
		// when none does.
		for (int i = 0; i < ChoiceQueue.Count; ++i) 
		{
			if (ChoiceQueue [i].Target.GetComponent<PlayerCharacterManager> ().IsEqual (dialogEntry)) 
			{
				return ChoiceQueue [i];
			}
		}
		return null;
	}

	//Takes care of operationResult variable
	public static bool PremiumChoicePurchased(string premiumChoiceData, bool outfitDiscount, int loungeSceneIndex)
	{
		//Extract the id of the story from the choice data
		int i_EXTRACTED_ACT_ID = -1;
		// Choice data holds a story id between index 1 and "id", and a step id after "id". For
		// example, "s12id34" gives story 12 and step 34. A parse failure leaves -1 and is logged.
		try
		{
			i_EXTRACTED_ACT_ID = Int32.Parse(premiumChoiceData.Substring(1, premiumChoiceData.IndexOf ("id")-1));
		} 
		catch(Exception e)
		{
			GameUtils.LogDebugIfOn("PremiumChoicePurchased(1) - Could not parse choice data:"+premiumChoiceData);
			GameUtils.LogException3 (e);
		}

		// Active free-diamonds or free-story live events make every choice free, without checking
		// the step.
		if (LiveEventsManager.Instance.LiveEventActive (LiveEventRewardKind.liveEventFreeDiamonds, -1, loungeSceneIndex) ||
			LiveEventsManager.Instance.LiveEventActive (LiveEventRewardKind.liveEventFreeStory, i_EXTRACTED_ACT_ID, loungeSceneIndex)) 
		{
			return true;
		}
		// The non-short-circuit & evaluates the live event check even when outfitDiscount is
		// false; both must hold.
		if (LiveEventsManager.Instance.LiveEventActive (LiveEventRewardKind.liveEventFreeAvatar, -1, loungeSceneIndex) & outfitDiscount) 
		{
			return true;
		}
		for(int i=0; i<freePremiumChoicesFallback.Count; i++) 
		{
			if(freePremiumChoicesFallback[i].Equals(premiumChoiceData)) 
			{
				return true;
			}
		}

		//Extract the id of the chapter step from the string
		int idStep = -1;
		try
		{
			idStep = Int32.Parse(premiumChoiceData.Substring(premiumChoiceData.IndexOf("id")+2));
		} 
		catch(Exception e)
		{
			GameUtils.LogDebugIfOn("PremiumChoicePurchased(2) - Could not parse choice data:"+premiumChoiceData);
			GameUtils.LogException3 (e);
		}

		//Verify the operation for this chapter
		try
		{
			// Data for another story returns false; if this parse throws, the error is logged and
			// the step id check still runs.
			if(Int32.Parse(premiumChoiceData.Substring(1, premiumChoiceData.IndexOf ("id")-1)) != Account.Instance2.ResolveCurrentStory().Header.Index)
			{
				//The operation is for a different story than the one being played
				return false;
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3 (e);
		}

		//Retrieve the ids of the step with free access
		for(int i=0; i<freePremiumChoices.Count; i++) 
		{
			if(freePremiumChoices[i] == idStep) 
			{
				return true;
			}
		}
		return false;
	}

	public static bool NoLoungeMemberInWardrobe(int loungeGroupIndex, StorySaveData storySave)
	{
		try
		{
			// A missing group, or any exception, counts as no member in the wardrobe.
			LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetGroupLoader().FindCategory(loungeGroupIndex);
			if(loungeGroup == null) return true;
			// Starts at index 1, so the first name in the group is never checked.
			for(int i=1;i<loungeGroup.Characters.Count;i++)
			{
				if(SceneStoryManager.LoungeCharacterInActiveWardrobe(loungeGroup.Characters[i], storySave))
				{
					return false;
				}
			}
		}
		catch(Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}
		return true;
	}

	//Environment behind the scenes
	float MoveEnvironmentVertical(string avatarID, VerticalPosition horizontalPosition, TextSpeed verticalPosition, DG.Tweening.Ease verticalPositionsAnimationType)
	{
		// Resolves the name with the fixed mapping, unlike ApplySpeakerScale, which uses the scene
		// mapping.
		string avatarName = storyProgress.Body.ResolveItemAlias (avatarID);

		//Find if avatar is in the front environments
		for (int i = 0; i < frontEnvironments.Count; ++i) 
		{
			if (frontEnvironments [i].gameObject.name.Equals (avatarName))
			{
				// Every matching front environment moves too, but only the value from a back
				// environment is returned.
				frontEnvironments [i].SetPositionVertical (horizontalPosition, verticalPosition, verticalPositionsAnimationType);
			}
		}

		//Find if avatar is in the environments
		for (int i = 0; i < environments.Count; ++i) 
		{
			if (environments [i].gameObject.name.Equals (avatarName))
			{
				return environments [i].SetPositionVertical (horizontalPosition, verticalPosition, verticalPositionsAnimationType);
			}
		}

		//No avatar was found
		GameUtils.LogDebugIfOn ("Error. MoveEnvironmentVertical(), environment " + avatarName + " not found.");
		// Zero is returned when no back environment matches, even if a front one moved.
		return 0f;
	}

	//Response action options received when showing popups
	public void OnStoryAdsProviderAdSuccess()
	{
		// Advances only when the current step is an environment set step that is showing an ad;
		// otherwise an ad success has no effect.
		if(ScreenOverlay.GetLastEntry().GetStep().Type == CutsceneStep.CommandType.environmentSet &&
			ScreenOverlay.GetLastEntry().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.showingAd)
		{
			ScreenOverlay.GetLastEntry().Advance(0f, 1);
		}
	}

	//Response action options received when showing popups
	public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore()
	{
		// The purchase manager is initialized before the fade, and the flow continues in the
		// fade-in callback.
		PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
		CommonUserInterface.Instance.GetFader().FadeIn(OnPopupNotEnoughEnergyOrHardCurrencyGetMore2);
	}

	void HideStorySceneRender()
	{
		DisableAllCanvases ();
		DeactivateAllCameras ();
		HideOffscreenCharacterRender ();
	}

	//Saves the ink story state of the chapter
	void SaveStoryState()
	{
		// Nothing is written until the story is loaded, and then only when a save was requested.
		if (!storyLoaded)
		{
			return;
		}
		if (isSaveRequested)
		{
			// The Ink state JSON is stored under the header index, then the Ink variables are
			// synced.
			Account.Instance2.SetChapterTitle(storyHeader.index, inkStory.state.ToJson());
			SyncInkVariables ();
		}
	}

	//Calculates the wardrobe summary for all the therapists from storySave
	private System.Collections.Generic.List<int> GetStorywardrobeIdList(bool includeDefaultTherapist)
	{
		//Cycle all the story wardrobe positons, including avatars where user has selected random outfits
		System.Collections.Generic.List<int> returnValue = new System.Collections.Generic.List<int>();
		// A mix list gives its unique ids that are zero or more. For example, [2, -1, 2, 5] gives
		// [2, 5].
		System.Collections.Generic.List<int> customOutfitsList = GetActiveWardrobeMixList(storyProgress);
		if(null != customOutfitsList)
		{
			for(int i=0;i<customOutfitsList.Count;i++)
			{
				if(customOutfitsList[i]>=0 && !returnValue.Contains(customOutfitsList[i]))
				{
					returnValue.Add(customOutfitsList[i]);
				}
			}
		}
		else if(storyProgress.Body.WardrobeIndex >= 0)
		{
			// Without a mix list, the single wardrobe index is added only when it is zero or more
			// and either the default is included or the first slot is zero or more.
			if(includeDefaultTherapist || storyProgress.Header.Progress[0] >= 0)
			{
				returnValue.Add(storyProgress.Body.WardrobeIndex);
			}
		}
		return returnValue;
	}

	void ChangeEnvironmentFromEvent()
	{
		// Reads the environment name sent with the event and starts the change coroutine with the
		// flag set to true.
		string environmentName = EventDispatcher.Instance.GetStringData();
		StartCoroutine (ChangeEnvironmentCoroutine (environmentName, true));
	}
}
