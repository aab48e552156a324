/*
 * Rotates the element's local Z angle from its starting rotation to destinationAngleDegrees with
 * DOTween, once delayAtStart seconds have passed. Update runs two countdowns: timer for the first
 * start and animatonMaxDelayTimer for the pause before each restart, which OnAnimationComplete
 * arms when repeatOnComplete is set. Enabling resets both delays, and disabling or destroying
 * kills the tweens.
 */
using DG.Tweening;
using UnityEngine;

public class AnimationRotation : MonoBehaviour
{
    public float destinationAngleDegrees;
    public DG.Tweening.Ease animationEase = Ease.OutQuad;
    public float animationTime = 1f;

    public bool looped = false;
    public DG.Tweening.LoopType cycleType;

    public bool repeatOnComplete = false;
    public float repeatOnCompleteDelay = 1f;

    public float delayAtStart = 0f;

    public bool rotateBeyond360 = false;
    public bool killTweenOnPlay = true;

    RectTransform rectTransform;

    /// <summary>
    /// Counts down the pause before a restart and is only read while animationStarted is true.
    /// </summary>
    float animatonMaxDelayTimer = -1f;

    float timer = 0f;
    bool animationStarted = false;
    Quaternion originalRotation;

    void Awake()
    {
        timer = delayAtStart; 
        rectTransform = gameObject.GetComponent<RectTransform>();
        originalRotation = rectTransform.localRotation;
    }

    void Update()
    {
        if (animationStarted)
        {
            animatonMaxDelayTimer -= Time.deltaTime;

            if (animatonMaxDelayTimer < 0f)
            {
                StopRepeatDelay();
                Animate();
            }
        }
        else
        {
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                // A huge value keeps the start countdown from firing again, so later plays come
                // only from the restart path.
                timer = 10000000f;
                StopRepeatDelay();
                Animate();
            }
        }

        
    }

    private void OnEnable()
    {
        timer = delayAtStart;
        StopRepeatDelay();
        // Runs the countdown at once, so with a delayAtStart of 0 the tween starts during the
        // enable call itself.
        Update();
    }

    private void OnDestroy()
    {
        transform.DOKill();
    }

    private void OnDisable()
    {
        transform.DOKill();
    }

    void StopRepeatDelay()
    {
        animationStarted = false;
        animatonMaxDelayTimer = -1f;
    }

    void Animate()
    {
        animationStarted = false;

        if (killTweenOnPlay)
        {
            transform.DOKill();
        }

        // Snapping back to the rotation saved in Awake makes every replay start from the same
        // pose, not from wherever a killed tween stopped.
        rectTransform.localRotation = originalRotation;

        RotateMode mode = RotateMode.Fast;

        if(rotateBeyond360)
        {
            mode = RotateMode.FastBeyond360;
        }

        if (!looped)
        {
            // Without looping, a non-Restart cycle type still plays two loops; for example, Yoyo
            // goes out to the angle and back, while Restart plays once.
            if (cycleType != LoopType.Restart)
            {
                rectTransform.DORotate(new Vector3(0, 0, destinationAngleDegrees), animationTime, mode).SetEase(animationEase).SetLoops(2, cycleType)
                    .OnComplete(OnAnimationComplete);
            }
            else
            {
                rectTransform.DORotate(new Vector3(0, 0, destinationAngleDegrees), animationTime, mode).SetEase(animationEase).OnComplete(OnAnimationComplete);
            }
        }
        else
        {
            // OnComplete fires only after all loops, so the restart delay is reached only after
            // 100000 cycles.
            rectTransform.DORotate(new Vector3(0, 0, destinationAngleDegrees), animationTime, mode).SetEase(animationEase).SetLoops(100000, cycleType).OnComplete(OnAnimationComplete);
        }

    }

    void OnAnimationComplete()
    {
        if (repeatOnComplete)
        {
            animationStarted = true;
            animatonMaxDelayTimer = repeatOnCompleteDelay;
        }
        else
        {
            animatonMaxDelayTimer = -1f;
        }
    }
}
