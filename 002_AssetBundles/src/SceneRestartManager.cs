/*
 * Clears profile and UI state when the restart scene opens, then loads SceneLobby2 in single mode
 * through a coroutine started from OnEnable. Awake runs before OnEnable, so any requested profile
 * wipe finishes before loading begins.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class SceneRestartManager : MonoBehaviour
{
	public static readonly string _rsPing = "vyFjBmG/8Er7no4UGQOh3U140UWxzQoq3WwD1fXhz2O1l8VSRKdzHUVHylJKh++tFQ==";

	public static bool sceneRestartManagerHit = false;
	/// <summary>
	/// Consumed once: Awake wipes the profile if this is set, then clears it so a later restart
	/// does not wipe again.
	/// </summary>
	public static bool clearProfile = false;

	void Awake()
	{
		if(clearProfile)
			Account.Instance2.ResetAll();
		clearProfile = false;
		PopupOnlineResources.textFlagDefault = 1;
	}

	void OnEnable()
	{
		SceneLobbyManager2.selectedFirstStoryOffering = -1;
		sceneRestartManagerHit = true;
		DisplayTuning.ApplyVsyncOnRate1B();
		LoadingEnvironmentManager.TryBegin();
		StartCoroutine(RestartSequence());
	}

	IEnumerator RestartSequence()
	{
		yield return new WaitForSeconds(0.1f);
		CommonUserInterface.Instance.Reset();
		CommonUserInterface.Instance.DisableRestartFade();
		CommonUserInterface.Instance.ShowConnectingAnimation(0);
		yield return LoadingEnvironmentManager.WaitUntilSceneLoadIssued(1f);
		yield return LoadScene("SceneLobby2", false);
	}

	IEnumerator LoadScene(string sceneName, bool additive)
	{
		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		operation.allowSceneActivation = false;
		while(!operation.isDone)
		{
			// With activation held, Unity's progress stops at 0.9. Dividing by 0.9 maps that to 1,
			// so activation is released and isDone can then become true.
			if(Mathf.Approximately(Mathf.Clamp01(operation.progress / 0.9f), 1f))
				operation.allowSceneActivation = true;
			yield return null;
		}
	}
}
