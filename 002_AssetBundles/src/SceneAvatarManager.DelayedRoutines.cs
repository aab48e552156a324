/*
 * Coroutines that open settings once the login service has started, and that apply or clear a
 * collection choice only after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using TMPro;
using DG.Tweening;

public partial class SceneAvatarManager : MonoBehaviour
{
	private IEnumerator RunAvatarFilterRoutine()
	{
		CommonUserInterface.Instance.ShowConnectingAnimation();

		yield return new WaitForSeconds(0.5f);

		FacebookManager.Instance.InitializeFacebookManager();

		int numberOfAttempts = 6;
		// Polls at most six times and waits half a second only while not initialized, so the wait
		// is capped at three seconds and settings open either way.
		for (int pollCount = 0; pollCount < numberOfAttempts; pollCount++)
        {
			if (FacebookManager.Instance.IsFacebookManagerInitialized())
			{
				continue;
			}
			else
            {
				yield return new WaitForSeconds(0.5f);
			}
        }

		CommonUserInterface.Instance.HideConnectingAnimation();

		CommonUserInterface.Instance.ShowSettings(false, anthologyHeader.enablePostEffects, false);
	}

	IEnumerator CoArrangeCollectionFacesDelayed(AvatarSaveData _avatarCollection)
	{
		yield return new WaitForSeconds(avatarCollectionsPopupApplyDelay);

		// Skips the apply if another collection was picked during the delay.
		if (selectedAvatarCollection == _avatarCollection)
		{
			SelectAvatarCollection(_avatarCollection);
		}
	}

	IEnumerator CoAvatarColllectionInteractionTransition(bool _announceUnselected)
	{
		yield return new WaitForSeconds(avatarCollectionsPopupApplyDelay);

		// Reverts only if nothing was selected during the delay.
		if (selectedAvatarCollection == null)
		{
			CommitSelection(GetCurrentScreenSave());
			InitializeAndBuildAvatar(true, true, 1);
			UpdateScrollButtonsInteractable();
			PulseFilterCounts();

			if (_announceUnselected)
			{
				RefreshCollectionsNotification();
			}
		}
	}
}
