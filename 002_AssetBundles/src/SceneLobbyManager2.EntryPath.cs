/*
 * Picks the lobby entry path from account flags, checked in a fixed order: the maintenance flag
 * wins over the trade flag, which wins over the sign-in source. Both suspension popups fill
 * localized templates and wire both callbacks to QuitApplication2, so either choice ends the app.
 * RequestPremiumChoicesHistory gathers unique positive premium choice ids, sends at most eight and
 * keeps the rest in overflowIds. With no ids, it starts LoadLoungeRoutine instead. The iterator
 * methods return prebuilt routine objects bound to this instance through owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	private void ResolveLobbyEntry()
	{
		LobbyTopMatchSelectorManager.InitializeInstance();
		// LockThemeChange runs only if initialization reports success, so a failed initialization
		// leaves theme changes unlocked.
		if (LobbyTopMatchSelectorManager.InstanceInitialized())
		{
			LobbyTopMatchSelectorManager.LockThemeChange();
		}
		if (Account.Instance2.IsMuted)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			ShowMaintenancePopup();
		}
		else if (Account.Instance2.IsTradeEnabled)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			// Any positive PendingRequestCount picks the accountsuspended4 text, which also fills
			// YYY with elapsed hours. Otherwise a MaxFriendCount of exactly 1 picks
			// accountsuspended5, and any other value picks accountsuspended3.
			if (Account.Instance2.PendingRequestCount > 0)
			{
				string text = LocalizationManager2.Instance.GetLocalizedText("accountsuspended4");
				text = text.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
				text = text.Replace("YYY", Account.Instance2.GetElapsedHours().ToString());
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended, 0f, 28);
			}
			else if (Account.Instance2.MaxFriendCount == 1)
			{
				string text2 = LocalizationManager2.Instance.GetLocalizedText("accountsuspended5");
				text2 = text2.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text2, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended, 0f, 28);
			}
			else
			{
				string text3 = LocalizationManager2.Instance.GetLocalizedText("accountsuspended3");
				text3 = text3.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text3, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended, 0f, 28);
			}
		}
		else if (AccountSignInManager.Instance.GetSignInSource() == SaveSource.auto)
		{
			// Only the auto sign-in source loads the lobby. Any other source restarts the app.
			Account.Instance2.ConsumeDirtyFlag();
			BeginLobbyLoad();
			EventDispatcher.Instance.Dispatch("onThemeChange", 0f);
		}
		else
		{
			AppManager.Instance.RestartApp(true, false);
		}
	}

	private void ResetWheelOfFortune()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The filter index returns to 0 while the cards reload with cardsFilterNone. The blocking
		// flag is cleared only after OpenWheelOfFortuneFinal returns.
		this.filterIndex = 0;
		CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		this.OpenWheelOfFortuneFinal();
		this.blockingPopupOpen = false;
	}

	private void MarkSetupComplete()
	{
		this.energyCountdownSeconds = 3;
	}

	private IEnumerator ScrollRowIntoView(RectTransform content, ScrollRect scroll, float targetY)
	{
		// Building the iterator runs nothing; the stored content, scroll rect and target Y are
		// used only once the caller iterates it.
		return ScrollRowRoutine(content, scroll, targetY);
	}

	private void RequestPremiumChoicesHistory(StorySaveData saveData)
	{
		List<int> list = new List<int>();
		// Any exception while walking the catalog is logged and swallowed, so ids collected before
		// the failure are still requested.
		try
		{
			LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoungeCatalog().GetCategoryById(this.currentAnthology.header.index);
			// If the lounge is already ready, or no group matches the anthology index, the list
			// stays empty and the method falls through to LoadLoungeRoutine.
			if (loungeGroup != null && !this.isLoungeReady)
			{
				for (int i = 0; i < loungeGroup.Characters.Count; i++)
				{
					if (SceneStoryManager.LoungeCharacterInVisitedWardrobes(loungeGroup.Characters[i], saveData))
					{
						for (int j = 0; j < loungeGroup.Characters[i].Outfits.Count; j++)
						{
							int premiumChoiceId = loungeGroup.Characters[i].Outfits[j].PremiumChoiceId;
							// Ids of zero or below are skipped, and Contains keeps each id only
							// once in first-seen order.
							if (premiumChoiceId > 0 && !list.Contains(premiumChoiceId))
							{
								list.Add(premiumChoiceId);
							}
						}
					}
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		if (list.Count == 0)
		{
			base.StartCoroutine(this.LoadLoungeRoutine());
			return;
		}
		this.overflowIds.Clear();
		// With 11 ids, indices 0 to 7 are sent now and the last 3 stay in overflowIds. With 5 ids,
		// all 5 are sent and overflowIds is left empty.
		for (int k = 8; k < list.Count; k++)
		{
			this.overflowIds.Add(list[k]);
		}
		List<int> list2 = new List<int>();
		for (int l = 0; l < list.Count; l++)
		{
			if (l >= 8)
			{
				break;
			}
			list2.Add(list[l]);
		}
		// The flag is set before the backend request is issued, and nothing in this method clears
		// it.
		this.premiumHistoryPending = true;
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		BackendOperationsManager.Instance2.RequestGetPremiumChoicesHistory(list2, "OnLoungePremiumChoicesHistorySuccess", "OnLoungePremiumChoicesHistoryException");
	}

	private void ClearLobbyEntries()
	{
		// The field is set to null rather than emptied, so code that reads filteredPatternGroups
		// must handle null.
		this.filteredPatternGroups = null;
	}

	private IEnumerator RunLobbyRoutine3()
	{
		// The public profile opens once its bundles have arrived (OpenPublicProfileRoutine).
		return OpenPublicProfileRoutine();
	}
}
