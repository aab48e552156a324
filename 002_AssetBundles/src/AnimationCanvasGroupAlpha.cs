/*
 * Fades a CanvasGroup's alpha between two values with DOTween, driven by a per-frame timer.
 * Enabling resets direction and counters and arms a start delay; when it runs out, Update calls
 * PlayAnimation, which builds a single tween. On completion, FadeComplete either deactivates the
 * object or arms a second timer that Update uses to replay, optionally reversing direction each
 * time. Other scripts can call PlayAnimation and SetDirection directly and poll IsPlaying or
 * IsTweenNullOrComplete.
 */
using DG.Tweening;
using UnityEngine;
/// <summary>
/// Animation canvas group alpha.
/// </summary>
[ExecuteInEditMode]
public class AnimationCanvasGroupAlpha : MonoBehaviour
{
	//Animation Settings
	public float startAlpha;
	public float endAlpha;
	public Ease animationEase = Ease.OutQuad;
	public float animationTime = 1;
	public bool looped;
	public LoopType cycleType = LoopType.Restart;
	public bool repeatOnComplete = false;
	public float repeatOnCompleteDelay = 1;
	public int repeatTimes = 1000000;
	public float delayAtStart = 0;
	public bool playOnEnable = true;
	public bool disableOnComplete;
    public bool flipAnimationOnComplete;

	//Component References
	CanvasGroup animCanvasGroup;

	/// <summary>
	/// Countdown before the first play after enabling; 10000000 keeps it from firing in practice.
	/// </summary>
	private float delayAmount;
	/// <summary>
	/// When true, Update counts down delayCountDown for a repeat instead of delayAmount.
	/// </summary>
	private bool isDelayed;
	private float delayCountDown = -1;

	private float targetA;
	private float targetB;
	private bool disableAfterPlay;
	private int repeats;

	/// <summary>
	/// bFlipping turns on at the first flipped completion; bFlipped then alternates, choosing which
	/// of targetA and targetB the next play starts from.
	/// </summary>
	private bool bFlipped;
	private bool bFlipping;
	private Tweener aTween;

	void Awake()
	{
		animCanvasGroup = gameObject.GetComponent<CanvasGroup>();
	}
    /// <summary>
	/// Tweens between the canvasGroup alpha from start to end. The animation played is defined by the Animation Settings.
	/// </summary>
	public void PlayAnimation(bool isDeactivateAfter = false)
	{
        if(animCanvasGroup == null)
		{
			try
			{
				animCanvasGroup = gameObject.GetComponent<CanvasGroup>();

			}
			catch (System.Exception e)
			{
				GameUtils.LogException3(e);

			}
			if (animCanvasGroup == null)
			{
				GameUtils.LogDebugIfOn("AnimationCanvasGroupAlpha - no canvas group attached.");
				return;
			}
		}

		disableAfterPlay = isDeactivateAfter;
		isDelayed = false;
		// Kills earlier tweens on this group without completing them, so their OnComplete
		// callbacks do not fire for the replaced fade.
		animCanvasGroup.DOKill(false);

		// Defaults to targetB; the only case that swaps ends is flipping with bFlipped set, which
		// starts at targetB and fades to targetA.
		float targetValue = targetB;
		if (bFlipping)
		{
			if (bFlipped)
			{
				animCanvasGroup.alpha = targetB;
				targetValue = targetA;
			}
			else
			{
				animCanvasGroup.alpha = targetA;
				targetValue = targetB;
			}
		}
		else
		{
			animCanvasGroup.alpha = targetA;
		}

		if (!looped)
		{
			// A non-looped Yoyo plays two loops, for example start to end and back, before
			// OnComplete runs.
			if (cycleType != LoopType.Restart)
			{
				aTween = animCanvasGroup
				.DOFade(targetValue, animationTime)
				.SetEase(animationEase)
				.OnComplete(() => FadeComplete())
				.SetLoops(2, cycleType)
				;
			}
			else
			{
				aTween = animCanvasGroup
				.DOFade(targetValue, animationTime)
				.SetEase(animationEase)
				.OnComplete(() => FadeComplete())
				;
			}
		}
		else
		{
			// The loop count is finite, so FadeComplete runs only after all loops end.
			aTween = animCanvasGroup
				.DOFade(targetValue, animationTime)
				.SetEase(animationEase)
				.OnComplete(() => FadeComplete())
				.SetLoops(100000, cycleType)
				;

		}
	}

	/// <summary>
	/// Determines whether the animation has completed or was never started.
	/// </summary>
	/// <returns><c>true</c> if there is no animation or it has completed; otherwise, <c>false</c>.</returns>
    public bool IsTweenNullOrComplete()
	{
		bool testVal = true;
		if (null == aTween)
            return testVal;

        // Returns true only when the tween reports completion.
        return aTween.IsComplete() == testVal;
	}

	/// <summary>
	/// Determines whether this instance is playing.
	/// </summary>
	/// <returns><c>true</c> if this instance is playing; otherwise, <c>false</c>.</returns>
	public bool IsPlaying()
	{
		if (null == aTween)
            return false;
		return !aTween.IsComplete();
	}


	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Resets direction and flip state on each enable, so replays always begin from startAlpha.
		repeats = repeatTimes;
		SetDirection(false);
		bFlipping = false;
		bFlipped = false;
		if (playOnEnable)
		{
			delayAmount = delayAtStart;
		}
		else
		{
			delayAmount = 10000000;
		}
		// Clears any pending repeat, then runs Update once so a delayAtStart of 0 starts the fade
		// this frame.
		CountDown();
		Update();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		if (null != animCanvasGroup)
		{
			animCanvasGroup.DOKill();
		}
		aTween = null;
	}
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		if (null != animCanvasGroup)
		{
			animCanvasGroup.DOKill();
		}
		// Clearing the reference makes IsPlaying false and IsTweenNullOrComplete true while
		// disabled.
		aTween = null;
	}


	/// <summary>
	/// Sets the direction.
	/// </summary>
	/// <param name="isReverse">If set to <c>true</c> the animation runs from end to start.</param>
	public void SetDirection(bool isReverse = false)
	{
		if (animCanvasGroup == null)
		{
			try
			{
                animCanvasGroup = gameObject.GetComponent<CanvasGroup>();

			}
			catch (System.Exception e)
			{
				GameUtils.LogException3(e);

			}
			if (animCanvasGroup == null)
			{
				GameUtils.LogDebugIfOn("AnimationCanvasGroupAlpha - no canvas group attached.");
				return;
			}
		}
		if (isReverse)
		{
			targetA = endAlpha;
			targetB = startAlpha;
		}
		else
		{
			targetA = startAlpha;
			targetB = endAlpha;
		}
		// Snaps alpha to the new start value straight away, before any fade plays.
		animCanvasGroup.alpha = targetA;
	}

	private void CountDown()
	{
		isDelayed = false;
		delayCountDown = -1;
	}

	void Update()
	{
		if (isDelayed)
		{
			delayCountDown -= Time.deltaTime;
			if (delayCountDown < 0)
			{
                CountDown();
                PlayAnimation(false);
			}
		}
		else
		{

			delayAmount -= Time.deltaTime;
			if (delayAmount <= 0)
			{
				// Pushes the start countdown far away, so each enable starts the animation only
				// once.
				delayAmount = 10000000;
                CountDown();
                PlayAnimation(false);
			}
		}
	}


	private void FadeComplete()
	{
		// Deactivating returns before the repeat logic, so a disabled object never schedules a
		// replay.
		if (disableAfterPlay || disableOnComplete)
		{
			gameObject.SetActive(false);
			return;
		}

		if (!repeatOnComplete)
		{
			delayCountDown = -1;
			return;
		}

		// Each completion with repeats left schedules one replay; with repeatTimes 2 the fade
		// plays three times in all.
		if (repeats > 0)
		{
			isDelayed = true;
			delayCountDown = repeatOnCompleteDelay;
			repeats--;
		}
		else
		{
			delayCountDown = -1;
		}

		// Also toggles direction after the last repeat, which affects a later manual
		// PlayAnimation.
		if (flipAnimationOnComplete)
		{
			bFlipping = true;
			bFlipped = !bFlipped;
		}
	}

}
