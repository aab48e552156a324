/*
 * Shows a notice that stays on screen for a while and then fades out by itself, optionally
 * deactivating its object once the fade ends. Every public entry point stops any running routine
 * and starts one shared coroutine, which either waits out the stay time first or fades at once.
 * Enabling the object resets the animations, clears the busy flag and starts the delayed fade, so
 * each activation runs one full cycle.
 */
using UnityEngine;
using System.Collections;

public class QuietNotificationManager : MonoBehaviour
{
	public int stayAliveAnimationTimeMultiplier = 3;
	public bool hideParentAtEnd;

	public static readonly string _qnTab = "ElQ7ViOhGGbBOBJbWSWKurw/SXTNGp2CJxLeBuWHZwUSwulKfalnswyvEOVVFCpPLQ==";

	AnimationCanvasGroupAlpha canvasAlphaAnimation;
	AnimationTranslation		translationAnimation;
	
	Coroutine animationCoroutine;
	
	/// <summary>
	/// Set once the fade starts and cleared only in OnEnable, so from then on every public call is
	/// ignored until the object is enabled again.
	/// </summary>
	bool busyPushing = false;

	// Use this for initialization
	void Awake () 
	{
		// Awake runs before OnEnable, so these lookups are done before OnEnable uses them. Either
		// may be null, and the routine then falls back to one-second waits.
		canvasAlphaAnimation = gameObject.GetComponent<AnimationCanvasGroupAlpha>();
		translationAnimation = gameObject.GetComponent<AnimationTranslation>();
	}

	/// <summary>
	/// Passing true waits out the stay time before fading, and passing false fades at once.
	/// Stopping the old coroutine first keeps a single routine driving the animation.
	/// </summary>
	public void BeginDisappear()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(false));
		}
	}

	public void TriggerAppear()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(true));
		}
	}

	public void ShowNotification()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(true));
		}
	}

	public void ShowNow()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(true));
		}
	}

	public void HideNow()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(false));
		}
	}

	public void RequestAppear()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(true));
		}
	}

	public void TriggerDisappear()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(false));
		}
	}

	public void HideSoon()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(false));
		}
	}

	public void ForceDisappearAnimation()
	{
		if(!busyPushing)
		{
			if(animationCoroutine != null)
				StopCoroutine(animationCoroutine);
			animationCoroutine = StartCoroutine(DisappearRoutine(false));
		}
	}

	IEnumerator DisappearRoutine(bool _withDelay)
	{
		if(_withDelay)
		{
			// Example: delayAtStart 0.5, animationTime 1 and multiplier 3 give (0.5 + 1) × 3 = 4.5
			// seconds on screen before the fade.
			if(canvasAlphaAnimation != null)
				yield return new WaitForSeconds((canvasAlphaAnimation.delayAtStart + canvasAlphaAnimation.animationTime) * stayAliveAnimationTimeMultiplier);
			else
				yield return new WaitForSeconds(1f);
		}

		busyPushing = true;

		if(canvasAlphaAnimation != null)
		{
			canvasAlphaAnimation.SetDirection(true);
			canvasAlphaAnimation.PlayAnimation(false);
		}

		// Waits one animationTime after starting the fade before the object may be hidden.
		if(canvasAlphaAnimation != null)
			yield return new WaitForSeconds(canvasAlphaAnimation.animationTime);
		else
			yield return new WaitForSeconds(1f);

		// Deactivating triggers OnDisable, which stops and forgets this coroutine; enabling the
		// object again runs the whole cycle anew.
		if(hideParentAtEnd)
			gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
	}

	void OnDisable()
	{
		if(animationCoroutine != null)
			StopCoroutine(animationCoroutine);
		animationCoroutine = null;
	}

	void OnEnable()
	{
		if(animationCoroutine != null)
			StopCoroutine(animationCoroutine);
		animationCoroutine = null;

		if(canvasAlphaAnimation != null)
			canvasAlphaAnimation.SetDirection(false);

		if(translationAnimation != null)
			translationAnimation.SetDirection(false);

		busyPushing = false;

		animationCoroutine = StartCoroutine(DisappearRoutine(true));
	}
}
