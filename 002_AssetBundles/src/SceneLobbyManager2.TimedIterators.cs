/*
 * Runs the lobby's timed background work as hand-written iterators that a MonoBehaviour drives
 * with StartCoroutine. Each keeps its progress in a state field and yields Unity wait objects
 * between steps. Two of them poll shared lobby state: one waits for blocking popups to close
 * before offering an offerwall recheck, and one ends the connecting animation after 150 idle or
 * 300 showing seconds. Others wait a second, show a save-slot popup and free collectable-card
 * bundles, or free cached bundles and memory a few frames later. The asset routines stop pending
 * work and wait for idle before starting the lobby update, initialise the story's bundle folder,
 * or queue and download its bundles through callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	private sealed partial class ConnectionWaitRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		/// <summary>
		/// Nothing is held between steps, so disposing does nothing; a coroutine stopped midway is
		/// simply never resumed.
		/// </summary>
		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Resumes every 0.25 s while a blocking popup is open and elapsed is below RefreshSeconds.
		/// elapsed grows by a fixed 0.25 per resume rather than by measured time, so after n
		/// resumes it reads 0.25 × n. When the wait ends it may show a yes/no popup whose yes runs
		/// RecheckLobbyContent and whose no runs NoOpUpdate, and it finishes either way.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = lobby;
			// State 0 is the first call and 1 a resume after a wait; any other value means the
			// routine has ended, so later calls return false.
			switch (state)
			{
			case 0:
				state = -1;
				elapsed = 0f;
				break;
			case 1:
				state = -1;
				elapsed += 0.25f;
				break;
			default:
				return false;
			}
			if (manager.IsAnyBlockingPopupActive() && elapsed < RefreshSeconds)
			{
				current = new WaitForSeconds(0.25f);
				state = 1;
				return true;
			}
			// Reaching here with a popup still open means the time limit ran out, so the routine
			// quits without a warning; it also quits when the offerwall is off.
			if (manager.IsAnyBlockingPopupActive() || !manager.offerwallEnabled)
			{
				return false;
			}
			// The warning is built only after both checks pass, so it is not stacked on a blocking
			// popup that is open at this moment.
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
				LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
				LocalizationManager2.Instance.GetLocalizedTextById(1339),
				LocalizationManager2.Instance.GetLocalizedText("yes"),
				LocalizationManager2.Instance.GetLocalizedText("no"),
				new UnityAction(manager.RecheckLobbyContent),
				new UnityAction(manager.NoOpUpdate),
				UiScreenId.popupOfferwallRecheck, 0f, 28
			);
			return false;
		}

		/// <summary>
		/// Returns the last yielded object, which Unity reads to decide when to resume: after a
		/// WaitForSeconds, at the end of the frame, or on the next frame for null.
		/// </summary>
		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			// Rewinding is not supported; start a new instance to run the routine again.
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Ticks once per second to end the connecting animation when the offerwall looks stuck. A tick
	/// while content is showing resets idleSeconds and adds to showingSeconds, and any other tick
	/// adds to idleSeconds.
	/// </summary>
	private sealed class OfferwallWatchdog : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		/// <summary>
		/// Consecutive seconds without offerwall content; any showing tick sets it back to zero.
		/// </summary>
		private float idleSeconds;

		/// <summary>
		/// Total seconds that content was seen showing. It is not reset between showings, so 200 s
		/// showing, a 50 s gap, then 100 s more reaches the 300 s ceiling.
		/// </summary>
		private float showingSeconds;

		/// <summary>
		/// Set once showingSeconds reaches 300. It ends the loop and suppresses the idle log below.
		/// </summary>
		private bool timedOut;

		[DebuggerHidden]
		public OfferwallWatchdog(int initialState)
		{
			// Callers pass 0 so that the first MoveNext clears the counters.
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = owner;
			switch (state)
			{
			case 0:
				state = -1;
				idleSeconds = 0f;
				showingSeconds = 0f;
				timedOut = false;
				break;
			case 1:
				state = -1;
				// Exists() is checked first, so a missing offerwall manager counts as an idle
				// tick.
				if (OfferwallManagerTJ.Exists() && OfferwallManagerTJ.Instance.IsContentShowing())
				{
					idleSeconds = 0f;
					showingSeconds += 1f;
					if (showingSeconds >= 300f)
					{
						GameUtils.LogDebugIfEnabled("SceneLobbyManager2: the offerwall has counted as showing for " + 300f.ToString() + " s - connecting animation released by the ceiling");
						timedOut = true;
					}
				}
				else
				{
					idleSeconds += 1f;
				}
				break;
			default:
				return false;
			}
			// Keeps ticking until there are 150 consecutive idle seconds or the ceiling is hit.
			// For example, if content closes after 40 s, idleSeconds climbs from 0 and the routine
			// ends 150 ticks later.
			if (!timedOut && idleSeconds < 150f)
			{
				state = 1;
				current = new WaitForSeconds(1f);
				return true;
			}
			// The stored coroutine reference is cleared on every exit path, before any cancelling,
			// whatever state the animation is in.
			manager.connectingAnimationCoroutine = null;
			// If the animation was already stopped elsewhere, the watchdog exits without
			// cancelling anything.
			if (manager.connectingAnimationActive)
			{
				if (!timedOut)
				{
					GameUtils.LogDebugIfEnabled("SceneLobbyManager2: the offerwall tap got no rewards answer in " + 150f.ToString() + " s - connecting animation released by the watchdog");
				}
				manager.CancelConnecting(true);
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Re-lays out _target and then switches it off and on, one step per end of frame, so each
	/// change lands on a separate frame.
	/// </summary>
	private sealed class ToggleTargetRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		/// <summary>
		/// Must stay alive for the four frames after start, because it is null-checked only before
		/// the first wait.
		/// </summary>
		public GameObject _target;

		[DebuggerHidden]
		public ToggleTargetRoutine(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				// Casting to UnityEngine.Object makes the comparison use Unity's equality, so a
				// destroyed object also counts as null and the routine ends at once.
				if ((UnityEngine.Object)null != (UnityEngine.Object)_target)
				{
					current = new WaitForEndOfFrame();
					state = 1;
					return true;
				}
				break;
			case 1:
				state = -1;
				LayoutHelper.ApplyLayout(_target.gameObject.GetComponent<RectTransform>(), 80f);
				current = new WaitForEndOfFrame();
				state = 2;
				return true;
			case 2:
				state = -1;
				// Deactivating and then reactivating a frame apart runs OnDisable and then
				// OnEnable on its components, after the layout step.
				_target.gameObject.SetActive(false);
				current = new WaitForEndOfFrame();
				state = 3;
				return true;
			case 3:
				state = -1;
				_target.gameObject.SetActive(true);
				current = new WaitForEndOfFrame();
				state = 4;
				return true;
			case 4:
				state = -1;
				break;
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Waits one second, then names the duplicated slot by putting
	/// SaveSlotsItem.duplicatedSlotTitle in place of the XXX marker in the localized text.
	/// </summary>
	private sealed class DuplicateSlotPopup : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		[DebuggerHidden]
		public DuplicateSlotPopup(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			switch (state)
			{
			case 0:
				state = -1;
				current = new WaitForSeconds(1f);
				state = 1;
				return true;
			case 1:
				state = -1;
				CommonUserInterface.Instance.ShowGenericPopup(
					LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
					LocalizationManager2.Instance.GetLocalizedText("saveslotsduplicatepos").Replace("XXX", SaveSlotsItem.duplicatedSlotTitle),
					LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28
				);
				// UX resumes right after the popup is shown, and collectable-card bundles are then
				// freed with -1 as the index, as in the other save-slot popups.
				CommonUserInterface.Instance.ResumeUX();
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard, -1);
				break;
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Waits one second, then confirms a save-slot switch by naming the record at
	/// anthologyPreview2.index.
	/// </summary>
	private sealed class LobbyRoutineState : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		[DebuggerHidden]
		public LobbyRoutineState(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = owner;
			switch (state)
			{
			case 0:
				state = -1;
				current = new WaitForSeconds(1f);
				state = 1;
				return true;
			case 1:
				{
					state = -1;
					string textData = LocalizationManager2.Instance.GetLocalizedText("saveslotsswitchdone");
					string text = Account.Instance2.GetOrCreateRecord(manager.anthologyPreview2.index).GetSlotName(-1);
					// An empty title falls back to ActiveSaveSlot + 1, so slot 2
					// is shown as "3".
					if (text.Length == 0)
					{
						text = (Account.Instance2.GetOrCreateRecord(manager.anthologyPreview2.index).ActiveSaveSlot + 1).ToString();
					}
					textData = textData.Replace("XXX", text);
					CommonUserInterface.Instance.ShowGenericPopup(
						LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
						textData,
						LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28
					);
					CommonUserInterface.Instance.ResumeUX();
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard, -1);
					break;
				}
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Runs once rather than in a loop: one second after start it shows the save-slot deletion
	/// popup, resumes UX and frees collectable-card bundles.
	/// </summary>
	private sealed class RefreshLoopIterator : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		[DebuggerHidden]
		public RefreshLoopIterator(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			switch (state)
			{
			case 0:
				state = -1;
				current = new WaitForSeconds(1f);
				state = 1;
				return true;
			case 1:
				state = -1;
				CommonUserInterface.Instance.ShowGenericPopup(
					LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
					LocalizationManager2.Instance.GetLocalizedText("saveslotsdeletepos"),
					LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28
				);
				CommonUserInterface.Instance.ResumeUX();
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard, -1);
				break;
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Waits for three end-of-frame ticks, then frees the story's cached bundles and memory in a
	/// single step.
	/// </summary>
	private sealed class AssetCleanupRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		[DebuggerHidden]
		public AssetCleanupRoutine(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 1;
				return true;
			case 1:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 2;
				return true;
			case 2:
				state = -1;
				current = new WaitForEndOfFrame();
				state = 3;
				return true;
			case 3:
				state = -1;
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack, -1);
				AssetLookup.UnloadAvatarPackBundle();
				AssetLookup.UnloadAvatarExtensionBundle();
				// Anthology avatar bundles are freed only while scene avatar manager 0 exists;
				// every other kind listed here is freed unconditionally.
				if ((UnityEngine.Object)null != (UnityEngine.Object)AssetsManager.Instance2.GetSceneAvatarManager(0))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
				}
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader, -1);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomEffects, -1);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack, -1);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleItemAnimationPack, -1);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer, -1);
				// Bundles are destroyed first so that collection and UnloadUnusedAssets can
				// reclaim what they referenced. The AsyncOperation returned by the unload is not
				// waited on.
				GC.Collect();
				Resources.UnloadUnusedAssets();
				// Any App42 request still in flight is ended after the memory cleanup.
				App42Manager.Instance.ForceSilentKillCurrentRequestIfAny();
				break;
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Stops all asset work, then polls every 0.05 s until the asset manager is idle, and finally
	/// starts LobbyUpdateRoutine.
	/// </summary>
	private sealed class WaitForAssetsIdle : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		[DebuggerHidden]
		public WaitForAssetsIdle(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = owner;
			switch (state)
			{
			default:
				return false;
			case 0:
				state = -1;
				// blockingPopupOpen is set before the first yield and is not cleared by this
				// routine.
				manager.blockingPopupOpen = true;
				AssetsManager.Instance2.ForceStopAllOperations();
				current = new WaitForEndOfFrame();
				state = 1;
				return true;
			case 1:
				state = -1;
				break;
			case 2:
				state = -1;
				break;
			}
			// States 1 and 2 both fall through to this check. A manager that stays busy for 0.12 s
			// takes about three 0.05 s polls before the lobby update starts.
			if (AssetsManager.Instance2.IsBusy())
			{
				GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.PreInitializeAssetBundleFolder(): AssetsManager.Instance.IsBusy()");
				current = new WaitForSeconds(0.05f);
				state = 2;
				return true;
			}
			// The update is started on the owner, so it keeps running after this routine returns
			// false.
			manager.StartCoroutine(manager.LobbyUpdateRoutine());
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Starts the bundle-folder set-up for the current story and ends one frame later. The outcome
	/// arrives through the success and failure callbacks, not through this routine.
	/// </summary>
	private sealed class InitializeAssetFolder : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		[DebuggerHidden]
		public InitializeAssetFolder(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = owner;
			switch (state)
			{
			case 0:
				state = -1;
				// The kind is the anthology id plus one, so id 0 maps to AnthologyKind value 1,
				// while the download routine queues the keep-alive pack with the raw id.
				AssetsManager.Instance2.InitializeAssetBundleFolder(
					(AnthologyKind)(manager.currentAnthology.header.GetAnthologyId() + 1),
					OnAssetFolderInitialized, OnAssetDownloadFailed
				);
				// Yielding null resumes on the next frame, where state 1 simply ends.
				current = null;
				state = 1;
				return true;
			case 1:
				state = -1;
				break;
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	/// <summary>
	/// Shows the progress animation, waits 0.2 s, then queues every bundle the current story needs
	/// and starts one download pass.
	/// </summary>
	private sealed class QueueDownloadsRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		[DebuggerHidden]
		public QueueDownloadsRoutine(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			SceneLobbyManager2 manager = owner;
			switch (state)
			{
			case 0:
				{
					state = -1;
					// The progress step is set to 0 before the animation with progress appears.
					var loadingProgressSnapshot = AssetsManager.Instance2.GetLoadingProgressSnapshot();
					loadingProgressSnapshot.SetStep(0);
					CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
					current = new WaitForSeconds(0.2f);
					state = 1;
					return true;
				}
			case 1:
				{
					state = -1;
					// The keep-alive pack is queued first and is the only one that passes true as
					// the first flag after the action.
					AssetsManager.Instance2.QueueAssetBundleDownload(
						AssetBundleKind.AssetBundleKeepAlivePack,
						manager.currentAnthology.header.GetAnthologyId(),
						-1,
						DownloadAction.startDownloadAndProceed,
						true, false, false, null, -1, false, "", false, false
					);
					// Avatar packs come from nine lists in order: the story's three default lists,
					// the fallback slot's three standard lists, and the story's three
					// avatar-screen lists. An empty list queues nothing.
					for (int i = 0; i < manager.currentAnthology.header.defaultAvatarPacks.Count; i++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.defaultAvatarPacks[i],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int j = 0; j < manager.currentAnthology.header.defaultAvatarPacks1.Count; j++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.defaultAvatarPacks1[j],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int k = 0; k < manager.currentAnthology.header.defaultAvatarPacks2.Count; k++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.defaultAvatarPacks2[k],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int l = 0; l < Account.Instance2.GetFallbackSlot().ComponentKeys.Count; l++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							Account.Instance2.GetFallbackSlot().ComponentKeys[l],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int m = 0; m < Account.Instance2.GetFallbackSlot().BlockedLevels.Count; m++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							Account.Instance2.GetFallbackSlot().BlockedLevels[m],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int n = 0; n < Account.Instance2.GetFallbackSlot().ComponentKeysSlot2.Count; n++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							Account.Instance2.GetFallbackSlot().ComponentKeysSlot2[n],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int p = 0; p < manager.currentAnthology.header.avatarScreenAvatarPacks.Count; p++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.avatarScreenAvatarPacks[p],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int q = 0; q < manager.currentAnthology.header.avatarScreenAvatarPacks1.Count; q++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.avatarScreenAvatarPacks1[q],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int r = 0; r < manager.currentAnthology.header.avatarScreenAvatarPacks2.Count; r++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarPack,
							manager.currentAnthology.header.avatarScreenAvatarPacks2[r],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					for (int s = 0; s < manager.currentAnthology.header.avatarScreenAvatarExtensionPacks.Count; s++)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleAvatarExtensionPack,
							manager.currentAnthology.header.avatarScreenAvatarExtensionPacks[s],
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					// Fader 1 is queued only when the story defines one.
					if (manager.currentAnthology.header.GetFader(1) != null)
					{
						AssetsManager.Instance2.QueueAssetBundleDownload(
							AssetBundleKind.AssetBundleCustomFader,
							manager.currentAnthology.header.GetFader(1).assetIndex,
							-1,
							DownloadAction.startDownloadAndProceed,
							false, false, false, null, -1, false, "", false, false
						);
					}
					// The story's avatar bundle alone uses finishDownloadAndProceed and sets the
					// second flag.
					AssetsManager.Instance2.QueueAssetBundleDownload(
						AssetBundleKind.AssetBundleAnthologyAvatar,
						manager.currentAnthology.header.GetAnthologyId(),
						-1,
						DownloadAction.finishDownloadAndProceed,
						false, true, false, null, -1, false, "", false, false
					);
					AssetsManager.Instance2.QueueCustomEffectsBundles(manager.currentAnthology.header);
					// Frame container bundle 0 is queued only while story flag 73 is clear.
					if (!Account.Instance2.IsStoryFlagSet(73))
					{
						AssetsManager.Instance2.QueueFrameContainerBundle(0);
					}
					// Speed and a 0 to 1 range are set just before the download starts, so the
					// progress covers this whole pass.
					AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Fast);
					AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
					// Completion and failure are reported through the callbacks; the routine
					// itself ends right after starting the download.
					AssetsManager.Instance2.DownloadQueuedAssetBundles(onRevealLobby, onCdnRetry, false);
					break;
				}
			}
			return false;
		}

		object IEnumerator<object>.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}

		[DebuggerHidden]
		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			[DebuggerHidden]
			get
			{
				return current;
			}
		}
	}

	private sealed partial class EmptyRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		/// <summary>
		/// Keeps the same state, current value and owner as the other routines, with a constructor
		/// and an empty Dispose.
		/// </summary>
		private int state;
		private object current;

		public SceneLobbyManager2 owner;

		[DebuggerHidden]
		public EmptyRoutine(int initialState)
		{
			state = initialState;
		}

		[DebuggerHidden]
		void IDisposable.Dispose()
		{
		}
	}
}
