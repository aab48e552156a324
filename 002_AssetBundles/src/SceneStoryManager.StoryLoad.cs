/*
 * Runs a story chapter's reading screen. LoadStory decrypts the chapter's Ink script with the
 * chapter key and builds the Ink story. It then restores saved progress and replays the backdrop,
 * audio, chat, pending choice and version settings stored in the active story save. Static helpers
 * work out which wardrobe ids are active, preferring a per-chapter override, then the save's mix
 * list, then the single wardrobe id. InitTopMatchData turns profile rows for the current anthology
 * into percentage scores and sorts them into the save's top-match list, while the remaining
 * methods handle layer fades, exit, resume and the energy shop, all reading the same active story
 * save.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Ink;
using Ink.Runtime;
using SimpleJSON;
using System.Security.Cryptography;
using UnityEngine.Rendering;
using UnityEngine.Video;


public partial class SceneStoryManager: MonoBehaviour
{
	/// <summary>
	/// Returns videoTimer, which is the tier scale only when every video-layer condition below
	/// holds and 0 otherwise. Each failed load step shows an error popup whose two buttons both
	/// call OnBackClick, then returns 0 at once, so every state after that step is left as it was.
	/// </summary>
	private float LoadStory()
	{
		float videoTimer = 0f;

		// Versions are reset to defaults on entry, so a failed load does not keep the previous
		// chapter's values; the saved values are applied only at the end of a successful load.
		NonPlayerCharacterManager.SetEmotionsSystemVersion(0);
		PlayerCharacterManager.SetEmotionsSystemVersion(0);
		ImageFrameAnimation.SetAnimationSystemVersionOverride(-1);

		if (null != inkAsset)
		{
			// Without a key the script cannot be decrypted, so only the storyloaderr0 popup is
			// shown and nothing else is set up.
			if (SceneStoryManager.chapterSecurityKey.Length == 0)
			{
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
					LocalizationManager2.Instance.GetLocalizedText("storyloaderr0"),
					LocalizationManager2.Instance.GetLocalizedText("ok"),
					OnBackClick, OnBackClick, UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				// The localization lookup tables are installed from the active story's body before
				// the script is decrypted.
				LocalizationTextParser.SetLookupTablesAlt(Account.Instance2.GetActiveStory2(-1).Body.BlockedNames, Account.Instance2.GetActiveStory2(-1).Body.ColorTags);
				
				try
				{
					// PendingSceneName receives the decrypted script text that the Ink story is
					// built from; any exception here ends the load with storyloaderr4.
					PendingSceneName = GameUtils.DecryptAesBase64(this.inkAsset.text, chapterSecurityKey);
				}
				catch (Exception ex)
				{
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
						LocalizationManager2.Instance.GetLocalizedText("storyloaderr4"),
						LocalizationManager2.Instance.GetLocalizedText("ok"),
						OnBackClick, OnBackClick, UiScreenId.popupStoryLoadError, 0f, 28);
					GameUtils.LogException3(ex);
					return 0f;
				}
				
				// Decrypted text without the DEFAULTLANG marker is never handed to Ink; the
				// storyloaderr3 popup is shown instead.
				if (PendingSceneName.Contains("DEFAULTLANG"))
				{
					try
					{
						// The Story constructor parses the decrypted text, and StoryVariables
						// receives the new story. A parse failure ends the load with
						// storyloaderr1.
						this.inkStory = new Ink.Runtime.Story(PendingSceneName);
						StoryVariables.AssignStoryAlt2(inkStory);
					}
					catch (Exception ex)
					{
						CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
							LocalizationManager2.Instance.GetLocalizedText("storyloaderr1"),
							LocalizationManager2.Instance.GetLocalizedText("ok"),
							OnBackClick, OnBackClick, UiScreenId.popupStoryLoadError, 0f, 28);
						GameUtils.LogException3(ex);
						return 0f;
					}

					FindChapterEndIndex();

					// With no anthology for this story, the transition defaults are set to null so
					// no earlier story's defaults remain in force.
					this.anthology = AssetLookup.GetAnthologyByStorySafe(this.storyHeader.index);
					if (null != this.anthology)
					{
						TransitionEffects.DefaultsAsset = this.anthology.header;
					}
					else
					{
						TransitionEffects.DefaultsAsset = null;
					}
					
					// When the save has progress but both header ids are equal, the save data is
					// emptied and a notice is shown. Loading still continues, and the next check
					// then finds an empty string, so the story starts from its beginning.
					if (Account.Instance2.GetActiveStory2(-1).Body.AvatarName != null && Account.Instance2.GetActiveStory2(-1).Body.AvatarName.Length > 0 &&
					    Account.Instance2.GetActiveStory2(-1).Header.Progress[0] == Account.Instance2.GetActiveStory2(-1).Header.Progress[1])
					{
						Account.Instance2.GetActiveStory2(-1).Body.AvatarName = "";
						CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
							LocalizationManager2.Instance.GetLocalizedText("savecorrupterr"),
							LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
					}
					
					if (Account.Instance2.GetActiveStory2(-1).Body.AvatarName != null &&
					    Account.Instance2.GetActiveStory2(-1).Body.AvatarName.Length > 0)
					{
						try
						{
							// LoadJson restores the Ink state from the saved text; failure ends
							// the load with storyloaderr2.
							this.inkStory.state.LoadJson(Account.Instance2.GetActiveStory2(-1).Body.AvatarName);
						}
						catch (Exception ex)
						{
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
								LocalizationManager2.Instance.GetLocalizedText("storyloaderr2"),
								LocalizationManager2.Instance.GetLocalizedText("ok"),
								OnBackClick, OnBackClick, UiScreenId.popupStoryLoadError, 0f, 28);
							GameUtils.LogException3(ex);
							return 0f;
						}
					}
					
					// The saved backdrop is restored only if that environment exists. It is placed
					// at once on its saved side and vertical position and preWarmFader is hidden;
					// otherwise preWarmFader is left active.
					if (HasEnvironment(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2))
					{
						//
						//Apply loaded state:
						//
						ShowEnvironment2(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2);
						MoveEnvironmentTo(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2, (ScreenSide)Account.Instance2.GetActiveStory2(-1).Body.Gender, global::TextSpeed.immediate, Ease.InOutCubic);
						MoveEnvironmentVertical(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2, (VerticalPosition)Account.Instance2.GetActiveStory2(-1).Body.Mood, global::TextSpeed.immediate, Ease.InOutCubic);

						this.preWarmFader.gameObject.SetActive(false);
					}
					else
					{
						this.preWarmFader.gameObject.SetActive(true);
					}

					// SetupLoungeLayers always runs, and its result short-circuits the rest of the
					// test. For example, video version 2 with a camera, an always-ready platform
					// and no fdvp setting gives the tier scale; version 1 gives 0.
					if (SetupLoungeLayers(false) && this.storyProgress.Body.ContentTier >= 2 && (null != this.videoPlaybackCamera) && PlatformChecks.IsAlwaysReady() && !GameBalance.Instance.IsFdvpSet())
					{
						videoTimer = PlatformChecks.GetTierScale();
					}
					
					// Saved music fades in over 1 second. Ambient sound and ambient music start
					// only when their saved ids are non-empty.
					AudioManager.SharedInstance.FadeMusic(Account.Instance2.GetActiveStory2(-1).Body.CanvasHeight, 1.0f);
					
					if (Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 0)
					{
						AudioManager.SharedInstance.PlayAmbient(this.storyProgress.Body.LookupText(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack),-1.0f);
					}
					if (Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 0)
					{

						// The anthology header's ambientFreeAudio flag is the only thing that
						// changes the second PlayMusic argument.
						if (null != this.anthology && this.anthology.header.ambientFreeAudio)
						{
							AudioManager.SharedInstance.PlayMusic(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, true, 1.0f, false);
						}
						else
						{
						AudioManager.SharedInstance.PlayMusic(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, false, 1.0f, false);
						}
					}
					
					DefaultLangStep.DefaultLanguage = LanguageManager.FromString(Account.Instance2.GetActiveStory2(-1).Body.LanguageCode);
					
					// Chat state is rebuilt only when the chat prefab exists, and ShowStoryChat(0)
					// runs only when chat settings were saved. Without the prefab, saved chat data
					// is only logged, and CurrentDisplayOptions and chatSettings keep their
					// current values.
					if (null != this.storyChatPrefab)
					{
						if (Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel != null && Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel.Length > 0)
						{
							this.CurrentDisplayOptions = new ChatMetaStep(Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel);
						}
						else
						{
							this.CurrentDisplayOptions = null;
						}

						if (Account.Instance2.GetActiveStory2(-1).Body.Category != null && Account.Instance2.GetActiveStory2(-1).Body.Category.Length > 0)
						{
							this.chatSettings = new ChatOpenStep(Account.Instance2.GetActiveStory2(-1).Body.Category);
							this.ShowStoryChat(0);
						}
						else
						{
							this.chatSettings = null;
						}
					}
					else
					{
						if (Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel != null && Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel.Length > 0)
						{
							GameUtils.LogDebugIfOn("storyChatPrefab is null!");
						}
						if (Account.Instance2.GetActiveStory2(-1).Body.Category != null && Account.Instance2.GetActiveStory2(-1).Body.Category.Length > 0)
						{
							GameUtils.LogDebugIfOn("storyChatPrefab is null!");
						}
					}
					
					// A saved pending choice is rebuilt and applied again. A positive cost
					// activates ApplicationFocusManager, and an exception from that check is
					// logged without stopping the load.
					if (Account.Instance2.GetActiveStory2(-1).Body.Signature != null && Account.Instance2.GetActiveStory2(-1).Body.Signature.Length > 0)
					{
						this.pendingChoice = new StoryStepChoiceMeta(Account.Instance2.GetActiveStory2(-1).Body.Signature);
						
						ReleaseMappedNpcLooks(this.pendingChoice);
						
						try
						{
							if (this.pendingChoice.HasPositiveCostAny())
							{
								ApplicationFocusManager.Activate();
							}
						}
						catch (Exception ex)
						{
							GameUtils.LogException3(ex);
						}

					}
					else
					{
						this.pendingChoice = null;
					}

					if (Account.Instance2.GetActiveStory2(-1).Body.Background != null && Account.Instance2.GetActiveStory2(-1).Body.Background.Length > 0)
					{
						this.alternatePremiumChoiceSet = new StoryChoiceMeta(Account.Instance2.GetActiveStory2(-1).Body.Background);
					}
					else
					{
						this.alternatePremiumChoiceSet = null;
					}

					// The primary button is interactable when AUDIO_TYPE is 1 or PI is non-empty.
					SetPrimaryButtonInteractable(Account.Instance2.GetActiveStory2(-1).Body.Offset == 1 ||
						Account.Instance2.GetActiveStory2(-1).Body.AvatarId.Length > 0);
					// storyLoaded is set only on this success path, after all restore steps above
					// have finished.
					this.storyLoaded = true;
					
					Account.Instance2.GetActiveStory2(-1).Body.PendingIndex = Account.Instance2.GetActiveStory2(-1).Body.ItemId;

					RefreshImageEffects();

					// The save's versions now replace the defaults set on entry.
					NonPlayerCharacterManager.SetEmotionsSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetMode());
					PlayerCharacterManager.SetEmotionsSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetMode());
					ImageFrameAnimation.SetAnimationSystemVersionOverride(Account.Instance2.GetActiveStory2(-1).Body.GetSelectedSlot());

					AnimationTranslation.SetTranslationSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetVersion());

					// Fader values below 2 leave the current faders unchanged.
					if (Account.Instance2.GetActiveStory2(-1).Body.DefaultSlot >= 2)
					{
						ApplyCustomFaders(Account.Instance2.GetActiveStory2(-1).Body.DefaultSlot);
					}

					ResetLoadingAndHidePopup();
					
				}
				else
				{
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
						LocalizationManager2.Instance.GetLocalizedText("storyloaderr3"),
						LocalizationManager2.Instance.GetLocalizedText("ok"),
						OnBackClick, OnBackClick, UiScreenId.popupStoryLoadError, 0f, 28);
				}
			}
		}
		else
		{
			GameUtils.LogDebugIfOn("Ink asset is null!");
		}

		return videoTimer;
	}

	/// <summary>
	/// Returns the chapter's wardrobe override when one parses, else the save's WARDROBE_MIX when
	/// it is non-empty, else null. A lookup exception is logged and falls through to the save's
	/// list. For example, chapter index 3 in a story with 3 asset packs is out of range, so the
	/// override is skipped.
	/// </summary>
	public static List<int> GetActiveWardrobeMixList(StorySaveData twoFiles)
	{
		if (twoFiles == null)
		{
			return null;
		}

		try
		{
			AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(twoFiles.Header.Index);
			int chapterIndex = twoFiles.Header.GetCurrentProgressIndex();

			if (null != storyHeader && chapterIndex >= 0 && chapterIndex < storyHeader.chapterAssetPacks.Count)
			{
				List<int> chapterOverride = ParseWardrobeMixOverride(storyHeader.chapterAssetPacks[chapterIndex].wardrobeMixOverride);
				if (null != chapterOverride)
				{
					return chapterOverride;
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		if (twoFiles.Body.UnlockedIds.Count > 0)
		{
			return twoFiles.Body.UnlockedIds;
		}

		return null;
	}
	
	/// <summary>
	/// While the header is paused nothing happens. Otherwise InitPurchaseAndFadeIn is called on
	/// every tick in which IsCanvasAlphaAbove reports true.
	/// </summary>
	private void TickHeader()
	{
		if (null != this.storyInterfaceHeaderManager && this.storyInterfaceHeaderManager.IsVisible())
		{
			if (this.storyInterfaceHeaderManager.IsPaused())
			{
				return;
			}

			InitPurchaseAndFadeIn();
		}
	}

	/// <summary>
	/// Saves the account as the header shows: the save event hands the chapter's values to the
	/// header (UpdateStorySceneData) before it draws its panels.
	/// </summary>
	private void OnHeaderHidden()
	{
		Account.Instance2.SaveAll();
	}

	/// <summary>
	/// Reader modes are turned on before the video layers and audio are resumed.
	/// </summary>
	private void ResumeStory()
	{
		this.SetReaderModes(true);
		
		ResumeVideoLayers();
		
		ResumeAudio();
	}
	
	/// <summary>
	/// LockedChoices is copied into a separate list and then cleared, so the coroutine deletes the
	/// old entries while the field can take new ones.
	/// </summary>
	private void DeleteQueuedObjects()
	{
		List<BundleViewHolder> objectsToDelete = new List<BundleViewHolder>();

		for (int i = 0; i < this.LockedChoices.Count; ++i)
		{
			objectsToDelete.Add(this.LockedChoices[i]);
		}

		this.LockedChoices.Clear();

		StartCoroutine(DeleteObjectsIterator(objectsToDelete));
	}

	/// <summary>
	/// Starts the fade on the layer whose name matches and resets every other fade layer; if none
	/// matches, the same pass repeats with "black". Below fade version 2 the match uses FadeOut,
	/// and from version 2 it uses FadeOutFromCurrent, but the black fallback always uses FadeOut.
	/// For example, an unknown name resets every layer in the first pass, then black fades over
	/// duration.
	/// </summary>
	private void FadeToLayer(string layerName, float duration)
	{
		//
		//Reset all layers that do not match the fade destination.
		//
		if (Account.Instance2.GetActiveStory2(-1).Body.GetRank() < 2)
		{
			bool foundIt = false;
			
			for (int i = 0; i < this.fadeLayers.Count; ++i)
			{
				if (this.fadeLayers[i].gameObject.name.Equals(layerName))
				{
					foundIt = true;

					this.fadeLayers[i].SetFadeOutDuration(duration);
					this.fadeLayers[i].FadeOut();
				}
				else
				{
					this.fadeLayers[i].Reset();
				}
			}
			
			if (!foundIt)
			{
				//Layer not found, fall back to the "black" layer:
				layerName = "black";
				
				for (int i = 0; i < this.fadeLayers.Count; ++i)
				{
					if (this.fadeLayers[i].gameObject.name.Equals(layerName))
					{
						foundIt = true;

						this.fadeLayers[i].SetFadeOutDuration(duration);
						this.fadeLayers[i].FadeOut();
					}
					else
					{
						this.fadeLayers[i].Reset();
					}
				}
				
				if (!foundIt)
				{
					GameUtils.LogDebugIfOn("Error. FadeDst(), layer " + layerName + " not found.");
					return;
				}
			}
		}
		else
		{
			bool foundIt = false;

			for (int i = 0; i < this.fadeLayers.Count; ++i)
			{
				if (this.fadeLayers[i].gameObject.name.Equals(layerName))
				{
					foundIt = true;

					this.fadeLayers[i].SetFadeOutDuration(duration);
					this.fadeLayers[i].FadeOutFromCurrent();
				}
				else
				{
					this.fadeLayers[i].Reset();
				}
			}

			if (!foundIt)
			{
				//Layer not found, fall back to the "black" layer:
				layerName = "black";

				for (int i = 0; i < this.fadeLayers.Count; ++i)
				{
					if (this.fadeLayers[i].gameObject.name.Equals(layerName))
					{
						foundIt = true;

						this.fadeLayers[i].SetFadeOutDuration(duration);
						this.fadeLayers[i].FadeOut();
					}
					else
					{
						this.fadeLayers[i].Reset();
					}
				}

				if (!foundIt)
				{
					GameUtils.LogDebugIfOn("Error. FadeDst(), layer " + layerName + " not found.");
				}
			}
		}
	}
	
	/// <summary>
	/// The loop starts at index 1, so the first environment layer is never resumed.
	/// ResumePausedVideoLater is called only on active layers whose names contain the first marker
	/// and not the second.
	/// </summary>
	private void ResetEnvironmentLayers()
	{
		for (int i = 1; i < this.environmentLayers.Count; ++i)
		{
			if (null != this.environmentLayers[i] && this.environmentLayers[i].gameObject.name.Contains("OnLoadingThemeSelectorFolderFailed") &&
			    !this.environmentLayers[i].gameObject.name.Contains("anthologiestitle") &&
			    this.environmentLayers[i].gameObject.activeSelf)
			{
				this.environmentLayers[i].ResumeVideoIfPaused();
			}
		}
	}

	/// <summary>
	/// Rebuilds TOP_MATCHES from profile rows whose ant equals the current anthology index,
	/// skipping rows whose var or max is blank once spaces are removed. Each score is 100 times the
	/// story variable's value divided by max, clamped to 0..100, with an unset variable counting as
	/// 0. For example, value 7 and max 20 give 35. A missing profile asset or data array returns
	/// before TOP_MATCHES is touched.
	/// </summary>
	public void InitTopMatchData()
	{
		try
		{
			if (null == AssetsManager.Instance2.profileDataAsset)
			{
				return;
			}
			
			
			JSONArray dataContainer = AssetsManager.Instance2.profileDataAsset.GetDataArray();

			if (dataContainer == null)
			{
				return;
			}

			List<TextJoiner> tmpData = new List<TextJoiner>();
			// TOP_MATCHES is replaced before any row is read, so an exception later leaves it
			// partly filled.
			this.storyProgress.Body.Effects = new List<TextJoiner>();



			StorySaveData requireJson = this.storyProgress;
			
			// Rows are read from last to first, and SixthNumber keeps each row's original index.
			for (int i = dataContainer.Count - 1; i >= 0; --i)
			{
				JSONObject row = dataContainer[i].AsObject;
				
				var antId = row["ant"].AsInt;

				if (antId == anthology.header.index)
				{
					var varName = (string) row["var"];
					varName = varName.Replace(" ", "");
					var spriteName = (string)row["sprite"];
					spriteName = spriteName.Replace(" ", "");

					var varMax = (string)row["max"];
					varMax = varMax.Replace(" ", "");

					if (varName.Length > 0 && varMax.Length > 0)
					{						
						int max = row["max"].AsInt;

						string completionId = varName;
						string tmpStr = requireJson.Body.FindSuffixedValue(ref completionId);
						try
						{
							TextJoiner match = new TextJoiner();
							float m = 0f;
							if (tmpStr != null && tmpStr.Length > 0)
							{
								// int.Parse throws on text that is not an integer; the catch below
								// drops only that row.
								m = int.Parse(tmpStr);
							}

							float maD = max;
							match.SecondNumber = (int)((100f * m) / maD);
							match.SecondNumber = Math.Clamp(match.SecondNumber, 0, 100);
							// Head joins the space-free variable name with the anthology id, so
							// "love" with id 4 becomes "love4".
							match.Head = varName + antId.ToString();
							match.Tail = spriteName;
							match.SeventhNumber = 0;
							match.ThirdNumber = 0;
							match.SixthNumber = i;
							
							// The optional mins, mine and wdb columns are copied only when
							// present; otherwise those fields keep their defaults.
							if (row["mins"] != null)
							{
								match.NinthNumber = row["mins"].AsInt;
							}

							if (row["mine"] != null)
							{
								match.TenthNumber = row["mine"].AsInt;
							}

							if (row["wdb"] != null)
							{
								match.EleventhNumber = row["wdb"].AsInt;
							}

							tmpData.Add(match);
						}
						catch (Exception e)
						{
							GameUtils.LogException3(e);
						}
					}
				}
			}

			int c = 0;
			// Selection sort by descending score: each pass moves the highest remaining score into
			// TOP_MATCHES. The strict comparison keeps the first entry among ties, which, because
			// rows were read backward, is the later profile row. Scores are at least 0, so
			// starting from -1 always finds an entry, and c counts the passes.
			while (tmpData.Count > 0)
			{
				int candidateP = -1;
				int tmpListIndex = -1;
				for (int t = 0; t < tmpData.Count; t++)
				{
					if (tmpData[t].SecondNumber > candidateP)
					{
						candidateP = tmpData[t].SecondNumber;
						tmpListIndex = t;
					}
				}

				if (tmpListIndex >= 0)
				{
					this.storyProgress.Body.Effects.Add(tmpData[tmpListIndex]);
					tmpData.RemoveAt(tmpListIndex);
				}

				c++;

				if (c > 100000)
				{
					break;
				}
			}
			
			GameUtils.LogDebugIfEnabledFlag("InitTopMatchData(): total while iterations:" + c);
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	public List<AssetStoryNpc> GetStoryNpcAssets()
	{
		return this.storyNpcs;
	}

	/// <summary>
	/// Does nothing when the lounge is already the top screen. Otherwise it clears the loading
	/// flag, applies the disappear state, hides the header, and processes the premium choice last.
	/// </summary>
	private void ExitStory()
	{
		if (ScreenStack.PeekScreen() == UiScreenId.screenLounge)
		{
			return;
		}

		this.isLoadingStory = false;
		
		ApplyDisappearState();
		
		if (null != this.storyInterfaceHeaderManager)
		{
			this.storyInterfaceHeaderManager.Hide();
		}

		ProcessPremiumChoice();
	}
	
	/// <summary>
	/// A null save or a null visited list counts as not visited.
	/// </summary>
	public static bool LoungeWardrobeVisited(int wardrobeId, StorySaveData twoFiles)
	{
		return twoFiles != null && twoFiles.Body.LastSceneIds != null && twoFiles.Body.LastSceneIds.Contains(wardrobeId);
	}

	/// <summary>
	/// Revision is compared as the character's wardrobe id, and a negative value matches every
	/// wardrobe. With a mix list only membership counts; without one only equality with WARDROBE_ID
	/// counts. For example, Revision 2 with mix [1,3] returns false even when WARDROBE_ID is 2.
	/// </summary>
	public static bool LoungeCharacterInActiveWardrobe(NameRegistry lounge, StorySaveData twoFiles)
	{
		if (lounge.Revision < 0)
		{
			//Always show character if no specific wardrobe set
			return true;
		}

		if (twoFiles == null)
		{
			//There is no valid story data so we cannot decide
			return false;
		}

		List<int> wardrobeMixList = GetActiveWardrobeMixList(twoFiles);
		if (null != wardrobeMixList)
		{
			if (wardrobeMixList.Contains(lounge.Revision))
			{
				return true;
			}
		}
		else
		{
			if (lounge.Revision == twoFiles.Body.Kind)
			{
				return true;
			}
		}


		return false;
	}

	/// <summary>
	/// Returns the first answered choice whose Label equals tagName, or null for a null or empty
	/// tag or when nothing matches.
	/// </summary>
	private BundleViewHolder FindChatEntry(string tagName)
	{
		if (tagName == null || tagName.Length == 0)
		{
			return null;
		}
		for (int i = 0; i < this.AnsweredChoices.Count; ++i)
		{
			if (this.AnsweredChoices[i].Label.Equals(tagName))
			{
				return this.AnsweredChoices[i];
			}
		}

		return null;
	}

	/// <summary>
	/// An empty name is ignored and an unknown component is only logged. Only components marked
	/// exposable are written into the save's avatar configuration.
	/// </summary>
	private void UpdateAvatarConfiguration(AvatarPartSlot role, string assetName)
	{
		if (assetName.Length > 0)
		{
			AssetAvatarComponent assetComponent = AssetLookup.FindAvatarComponentById(role, assetName, null);
			if (null != assetComponent)
			{
				if (assetComponent.exposition == VisibilityState.exposable)
				{
					Account.Instance2.GetActiveStory2(-1).Body.UnhideComponent(assetName);
				}
			}
			else
			{
				GameUtils.LogDebugIfOn("SceneStoryManager.UpdateAvatarConfiguration(), avatar component asset missing:" + assetName);
			}
		}
	}

	/// <summary>
	/// The connecting animation is hidden before the retry popup appears. Both popup buttons call
	/// OnAvatarClick, and the device id is appended to the message.
	/// </summary>
	public void OnGetCdnDataForAvatarScreenException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();

		
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
			LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")",
			LocalizationManager2.Instance.GetLocalizedText("retry"),
			OnAvatarClick, OnAvatarClick, UiScreenId.popupBackendError, 0f, 28);
	}

	private void ClearStoryState()
	{
		this.ShowRateGamePopup();
	}

	/// <summary>
	/// Header events, canvases, cameras and the offscreen character render are all shut off before
	/// the shop opens filtered to energy. Audio is paused only when PauseVideoLayers returns true.
	/// </summary>
	public void ShowEnergyPurchase()
	{
		if (null != this.storyInterfaceHeaderManager)
		{
			this.storyInterfaceHeaderManager.PauseEvents();
		}

		this.DisableAllCanvases();

		this.DeactivateAllCameras();

		
		HideOffscreenCharacterRender();
		
		CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy);
		CommonUserInterface.GetOrFindInstance().GetPurchasingViewManager().Show(true);
		
		if (PauseVideoLayers())
		{
			this.PauseAllAudio();
		}
		
		ApplicationFocusManager.ResetToEnabledA();
	}
}
