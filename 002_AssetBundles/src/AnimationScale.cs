/*
 * Tweens this element's RectTransform scale toward scaleFactor with DOTween, after a countdown
 * that starts at delayAtStart. Update runs two timers: passedTime for the first start, and
 * currentProcessTime for the pause before a repeat, which OnScaleComplete arms. PlayAnimation
 * kills any running tweens on the transform, restores the scale captured in Awake and starts a new
 * tween. On screens where ScreenIsTooWide(1440f) is true and a WideScreenScaler is attached, both
 * the starting and target scales are adjusted.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationScale : MonoBehaviour 
{
	public float animationTime = 1.0f;
	public Ease animationEase = Ease.OutQuad;

	public float scaleFactor;
	public bool looped = false;
	public LoopType cycleType;

	public bool repeatOnComplete = false;
	public float repeatOnCompleteDelay = 1.0f;

	float currentProcessTime=-1f;

	public bool playOnEnable = true;
	public float delayAtStart = 0.0f;

	Vector3 initalScale;

	RectTransform rectTransform;
	private float passedTime= 0.0f;
	bool restartedTween=false;

	private WideScreenScaler wideScreenScaler;

	void Awake()
	{
		passedTime = delayAtStart;
		
		rectTransform = gameObject.GetComponent<RectTransform>();
		
		if(WideScreenScaler.ScreenIsTooWide(1440f))
		{ wideScreenScaler = gameObject.GetComponent<WideScreenScaler>();	}
		
		// Captured once, so every replay restarts from the scale the element had at Awake.
		initalScale = rectTransform.localScale;
	}

	void OnEnable()
	{
		if(playOnEnable)
		{
			passedTime = delayAtStart;
		}
		else
		{
			// A huge delay parks the countdown, so nothing plays until PlayAnimation is called.
			passedTime = 10000000.0f;
		}
		ResetForInvoke();
		// Calling Update now lets a zero delay start the tween this frame.
		Update();
	}

	void OnScaleComplete()
	{
		if(!repeatOnComplete)
		{
			currentProcessTime = -1;
		}
		else
		{
			restartedTween = true;
			currentProcessTime = repeatOnCompleteDelay;
		}
	}

	void Update () 
	{
		if(restartedTween)
		{
			currentProcessTime-=Time.deltaTime;
			if(currentProcessTime<0)
			{
				ResetForInvoke();
				PlayAnimation();
			}
		}
		else
		{
			passedTime-=Time.deltaTime;
			if(passedTime<= 0)
			{
				// Re-arms far ahead so this path starts the tween only once; repeats use the
				// restartedTween branch.
				passedTime= 10000000.0f;
				ResetForInvoke();
				PlayAnimation();
			}
		}
	}

	void OnDisable()
	{
		// DOKill(false) stops tweens without snapping them to their end values.
		gameObject.transform.DOKill(false);
	}

	void OnDestroy()
	{
		gameObject.transform.DOKill(false);
	}

	public void PlayAnimation()
	{
		restartedTween = false;
		gameObject.transform.DOKill(false);
		rectTransform.localScale = Vector3ScaleUtility(initalScale);
		
		if(!looped)
		{
			if(cycleType != LoopType.Restart)
			{
				// Non-Restart types play two loops, e.g. Yoyo goes out and back, so OnComplete
				// fires after 2 × animationTime.
				rectTransform.DOScale(GetScreenScaledFloat(scaleFactor), animationTime).SetEase(animationEase).OnComplete(OnScaleComplete).SetLoops(2,cycleType);
			}
			else
			{
				rectTransform.DOScale(GetScreenScaledFloat(scaleFactor), animationTime).SetEase(animationEase).OnComplete(OnScaleComplete);
			}
		}
		else
		{
			// OnComplete runs only after all 100000 loops.
			rectTransform.DOScale(GetScreenScaledFloat(scaleFactor), animationTime).SetEase(animationEase).OnComplete(OnScaleComplete).SetLoops(100000,cycleType);
		}
	}

	void ResetForInvoke()
	{
		restartedTween = false;
		currentProcessTime = -1;
	}
	
	Vector3 Vector3ScaleUtility(Vector3 inputModifiedScale)
	{
		if(WideScreenScaler.ScreenIsTooWide(1440f) && null != wideScreenScaler)
		{	return WideScreenScaler.CalculateNewScaleUtil(inputModifiedScale,1440f);	}
		else
		{	return inputModifiedScale;	}
	}

	float GetScreenScaledFloat(float inputFloat)
	{
		if(WideScreenScaler.ScreenIsTooWide(1440f) && null != wideScreenScaler)
		{	return inputFloat*WideScreenScaler.CalculateNewScaleUtil(1440f);	}
		else
		{	return inputFloat;	}
	}
}
