/*
 * Shows the stalling view while the game waits for a network connection. Opening it keeps the
 * connecting animation up and checks the device's reachability twice a second in real time (the
 * game clock is stopped meanwhile); once the network is back the view closes, the game clock runs
 * again and the caller's success event is dispatched. Closing it by hand only hides the view and
 * restarts the clock.
 */
using System.Collections;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Reasons shown with the stalling view; the number is sent as the error code text.
	/// </summary>
	public enum PConnectionErrors
	{
		NETWORK_ERROR_NO_NETWORK
	}

	private Coroutine stallingRoutine;

	/// <summary>
	/// visible opens or closes the view. message (when not empty) is shown as the hint and the
	/// error codes are logged. With retryOnReconnect false the view closes on reconnection without
	/// dispatching anything. The success event is dispatched (when not empty) after the network is
	/// back; the exception event when the view is closed by hand while the caller still waits.
	/// </summary>
	public void UpdateStallingViewVisibility(bool visible, string message, string[] errorCodes, bool retryOnReconnect, string onSuccessEvent, string onExceptionEvent, bool cacheRequest)
	{
		if (stallingRoutine != null)
		{
			StopCoroutine(stallingRoutine);
			stallingRoutine = null;
			if (!visible && onExceptionEvent != null && onExceptionEvent.Length > 0)
			{
				EventDispatcher.Instance.Dispatch(onExceptionEvent, 0f);
			}
		}

		if (!visible)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			Time.timeScale = 1f;
			return;
		}

		GameUtils.LogDebugIfEnabledFlag("NetworkManager: stalling, errors " + (errorCodes == null ? "" : string.Join(",", errorCodes)) + (cacheRequest ? " (cached request)" : ""));
		if (message != null && message.Length > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(message);
		}
		else
		{
			CommonUserInterface.Instance.ShowConnectingAnimation();
		}
		stallingRoutine = StartCoroutine(WaitForNetwork(retryOnReconnect ? onSuccessEvent : null));
	}

	private IEnumerator WaitForNetwork(string onSuccessEvent)
	{
		while (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return new WaitForSecondsRealtime(0.5f);
		}

		stallingRoutine = null;
		CommonUserInterface.Instance.HideConnectingAnimation();
		Time.timeScale = 1f;
		if (onSuccessEvent != null && onSuccessEvent.Length > 0)
		{
			EventDispatcher.Instance.Dispatch(onSuccessEvent, 0f);
		}
	}
}
