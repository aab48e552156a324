/*
 * Slides a RectTransform by a fixed offset with a DOTween tween, starting after a delay counted
 * down in Update or when PlayAnimation is called. Update switches between two timers through
 * firstCall: the start delay before the first play, then the repeat pause before each replay, once
 * a tween's OnComplete arms it. Each play first puts the element back at its cached home position.
 * It can then jump part of the way for a random or fixed start point and tween the rest. With
 * flipping on, every completion toggles isFlipped, so the next play runs from the far end back
 * home.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationTranslation : MonoBehaviour {

    /// <summary>
    /// Shared by every instance; at 2 or more, the waiting timers pass the home position to
    /// LayoutHelper.PositionReset once after enabling.
    /// </summary>
    public static int animationTranslationVersion;
    public float translationAmountX;
    public float translationAmountY;

    public float offsetAtStartX;
    public float offsetAtStartY;

    /// <summary>
    /// Stays false until Awake, so ResetAnchoredPositionOriginalX falls back to a full reset before
    /// anything is cached.
    /// </summary>
    [System.NonSerialized]
    private bool useNewBehaviour = false;

    public bool looped;
    public LoopType cycleType;

    public bool repeatOnComplete;

    public bool flipAnimationOnComplete;
    public float repeatOnCompleteDelay = 1;

    public bool playOnEnable = true;

    public float delayAtStart;

    public bool killTweenOnPlay = true;
    public bool randomSeed;
    /// <summary>
    /// A value below zero means a full-range play; from 0 it is clamped to 1 and sets how far along
    /// the path a Restart one-shot starts.
    /// </summary>
    public float randomSeedValue = -1;

    public Ease animationEase = Ease.OutQuad;
    public float animationTime = 1;

    public bool disableOnComplete;

    #region cacheData
    /// <summary>
    /// Home position: the anchored position at Awake plus the start offsets; every play starts from
    /// here.
    /// </summary>
    private Vector2 anchoredPositionOriginal;
    private RectTransform theTransform;
    #endregion
    //Repeat On Complete
    private float repeatOnCompleteTime = -1;
    private int direction = 1;

    #region timers
    private float currentDelayTimer;
    #endregion
    /// <summary>
    /// True only while waiting out the repeat pause; false while waiting out the start delay.
    /// </summary>
    private bool firstCall;
    private bool isFlipped;
    private bool optimisationLayoutRebuild;
    private bool randomSeedState;
    private float currentRandomSeedValue = -1;

    private bool rebuildOnUpdate;

    private Tweener theTweener;
    /// <summary>
    /// Last random start point picked by any instance, so consecutive picks across instances tend
    /// to differ.
    /// </summary>
    private static float x;

    public void ResetAnchoredPositionOriginal() {
        if( null == this.theTransform ) {
            this.theTransform = gameObject.GetComponent<RectTransform>();
        }

        if( null != this.theTransform ) {
            anchoredPositionOriginal = this.theTransform.anchoredPosition + new Vector2( offsetAtStartX, offsetAtStartY );
        }
    }

    private void OnDisable() {
        // Kills tweens so no OnComplete callback runs while the object is disabled.
        DOTween.Kill( transform );
        if( null != this.theTweener ) {
            this.theTweener.Kill();
        }

        this.theTweener = null;
    }

    public static void SetTranslationSystemVersion(int _version) {
        animationTranslationVersion = _version;
    }

    public void PlayAnimation() {
        // Re-arms the random or fixed start point, which a one-shot play clears after using it.
        this.randomSeedState = randomSeed;
        this.currentRandomSeedValue = randomSeedValue;
        PlayScaleAnimationBasedOnState();
    }

    #region constructor
    private void Awake() {
        this.randomSeedState = randomSeed;
        this.currentRandomSeedValue = randomSeedValue;

        currentDelayTimer = delayAtStart;

        theTransform = gameObject.GetComponent<RectTransform>();
        anchoredPositionOriginal = theTransform.anchoredPosition + new Vector2( offsetAtStartX, offsetAtStartY );

        useNewBehaviour = true;
    }
    #endregion

    private void OnDestroy() {
        DOTween.Kill( transform );
        if( null != this.theTweener ) {
            this.theTweener.Kill();
        }

        this.theTweener = null;
    }
    #region timersMethods
    private void HandleRepeatOnCompleteTimer() {
        this.repeatOnCompleteTime -= Time.deltaTime;
        if( this.repeatOnCompleteTime < 0 ) {
            ResetRepeatOnCompleteTimer();
            PlayScaleAnimationBasedOnState();
        } else {
            if( ( animationTranslationVersion >= 2 ) && this.rebuildOnUpdate ) {
                this.rebuildOnUpdate = false;
                LayoutHelper.PositionReset(theTransform, (int)anchoredPositionOriginal.x, (int)anchoredPositionOriginal.y);
            }
        }
    }

    private void HandlePlayDelayTimer() {
        this.currentDelayTimer -= Time.deltaTime;
        if( this.currentDelayTimer <= 0 ) {
            // A huge value keeps this timer from firing again until OnEnable resets it.
            this.currentDelayTimer = 10000000f;
            ResetRepeatOnCompleteTimer();
            PlayScaleAnimationBasedOnState();
        } else {
            if( ( animationTranslationVersion >= 2 ) && this.rebuildOnUpdate ) {
                this.rebuildOnUpdate = false;
                LayoutHelper.PositionReset(theTransform, (int)anchoredPositionOriginal.x, (int)anchoredPositionOriginal.y);
            }
        }
    }

    #endregion

    public void ResetAnchoredPositionOriginalX() {
        // Before Awake nothing is cached, so both axes are recomputed instead.
        if( !this.useNewBehaviour ) {
            ResetAnchoredPositionOriginal();
            return;
        }

        if( null == this.theTransform ) {
            this.theTransform = gameObject.GetComponent<RectTransform>();
        }

        if( null != this.theTransform ) {
            // Only X is recomputed from the current position; Y keeps its cached value.
            this.anchoredPositionOriginal = new Vector2( this.theTransform.anchoredPosition.x + offsetAtStartX, anchoredPositionOriginal.y );
        }
    }

    private void OnEnable() {
        this.optimisationLayoutRebuild = false;
        this.isFlipped = false;
        LayoutHelper.ResetLayout(theTransform);

        if( playOnEnable ) {
            currentDelayTimer = delayAtStart;
        } else {
            // With playOnEnable off the delay never runs out, so only PlayAnimation starts the
            // tween.
            currentDelayTimer = 10000000f;
        }

        ResetRepeatOnCompleteTimer();

        this.rebuildOnUpdate = true;

        // Runs one tick at once, so a zero delay plays in the same frame as enabling.
        Update();
    }

    public void SetDirection(bool _reversed = false) {
        if( _reversed ) {
            this.direction = -1;
        } else {
            this.direction = 1;
        }
    }

    #region playAndReset
    private void Update() {
        if( this.firstCall ) {
            HandleRepeatOnCompleteTimer();

        } else {
            HandlePlayDelayTimer();
        }
    }

    private void ResetRepeatOnCompleteTimer() {
        this.firstCall = false;
        this.repeatOnCompleteTime = -1;
    }

    public float GetLerp() {
        if( null != this.theTweener ) {
            // Progress over all loops, from 0 to 1; 0 when no tween exists.
            return theTweener.ElapsedPercentage( true );
        }
        return 0;
    }

    #endregion

    private void PlayScaleAnimationBasedOnState() {
        float val = 1;
        this.firstCall = false;

        // Kills without completing, so the old tween's OnComplete does not arm the repeat timer.
        if( this.killTweenOnPlay ) {
            DOTween.Kill( transform, false );
            if( null != this.theTweener ) {
                this.theTweener.Kill( false );
            }

            this.theTweener = null;
        }

        if( this.optimisationLayoutRebuild ) {
            LayoutHelper.ResetLayout( theTransform );
        }

        // When flipped, the element starts one translation away from home and val -1 sends it
        // back; e.g. X 100, direction 1: normal plays home to home+100, flipped plays home+100 to
        // home.
        if( !this.isFlipped ) {
            LayoutHelper.PositionReset(theTransform, (int)anchoredPositionOriginal.x, (int)anchoredPositionOriginal.y);
        } else {
            LayoutHelper.PositionReset(theTransform, (int)anchoredPositionOriginal.x, (int)anchoredPositionOriginal.y);
            LayoutHelper.TranslateAnchoredPosition(theTransform, translationAmountX * direction, translationAmountY * direction);

            val = -1;
        }

        this.rebuildOnUpdate = false;

        if( !looped ) {
            // Two loops of Yoyo go out and back, and OnComplete fires only after both.
            if( cycleType != LoopType.Restart ) {
                this.theTweener = theTransform.DOAnchorPos( theTransform.anchoredPosition + new Vector2( translationAmountX * direction, translationAmountY * direction ) * val, animationTime, false ).SetEase( animationEase ).OnComplete( IncreaseRepeatOnCompleteTimerTime ).SetLoops( 2, cycleType );
                return;

            } else if( !this.randomSeedState ) {
                if( this.currentRandomSeedValue < 0 ) {
                    this.theTweener = theTransform.DOAnchorPos( theTransform.anchoredPosition + new Vector2( translationAmountX * direction, translationAmountY * direction ) * val, animationTime, false ).SetEase( animationEase ).OnComplete( IncreaseRepeatOnCompleteTimerTime );
                } else {
                    // E.g. value 0.25, X 100, time 1: jump 25 at once, then tween the remaining 75
                    // over 0.75 seconds, keeping the same speed.
                    this.currentRandomSeedValue = Mathf.Clamp01( this.currentRandomSeedValue );
                    LayoutHelper.TranslateAnchoredPosition(theTransform, new Vector2( translationAmountX * direction, translationAmountY * direction ) * this.currentRandomSeedValue);
                    this.theTweener = theTransform.DOAnchorPos( theTransform.anchoredPosition + new Vector2( translationAmountX * direction, translationAmountY * direction ) * val * ( 1 - this.currentRandomSeedValue ), animationTime * ( 1 - this.currentRandomSeedValue ), false ).SetEase( animationEase ).OnComplete( IncreaseRepeatOnCompleteTimerTime );

                }
            } else {
                float tempVal = 0;
                // Up to ten tries for a point more than 0.33 from the last pick; after ten the
                // last try is used anyway.
                for( int i = 0; i < 10; i++ ) {
                    tempVal = GameUtils.RandomFloatRangeAlt( 0f, 1f );
                    if( Mathf.Abs( tempVal - x ) > 0.33f ) {
                        break;
                    }
                }
                x = tempVal;
                LayoutHelper.TranslateAnchoredPosition(theTransform, new Vector2( translationAmountX * direction, translationAmountY * direction ) * tempVal);

                this.theTweener = theTransform.DOAnchorPos( theTransform.anchoredPosition + new Vector2( translationAmountX * direction, translationAmountY * direction ) * val * ( 1 - tempVal ), animationTime * ( 1 - tempVal ), false ).SetEase( animationEase ).OnComplete( IncreaseRepeatOnCompleteTimerTime );
            }

            // The start point applies to this play only; repeats run the full path.
            this.randomSeedState = false;
            this.currentRandomSeedValue = -1;
        } else {
            // 100000 loops, so OnComplete and the repeat logic come only after all of them.
            this.theTweener = theTransform.DOAnchorPos( theTransform.anchoredPosition + new Vector2( translationAmountX * direction, translationAmountY * direction ) * val, animationTime, false ).SetEase( animationEase ).OnComplete( IncreaseRepeatOnCompleteTimerTime ).SetLoops( 100000, cycleType );
        }
    }

    /// <summary>
    /// Runs as every tween's OnComplete; with repeat on it switches Update to the repeat timer,
    /// which replays after repeatOnCompleteDelay seconds.
    /// </summary>
    private void IncreaseRepeatOnCompleteTimerTime() {
        if( !repeatOnComplete ) {
            repeatOnCompleteTime = -1;

            if( disableOnComplete ) {
                gameObject.SetActive( false );
            }
        } else {
            this.firstCall = true;
            this.repeatOnCompleteTime = repeatOnCompleteDelay;

            if( flipAnimationOnComplete ) {
                // Makes the next play run the layout rebuild first.
                this.optimisationLayoutRebuild = true;
                this.isFlipped = !this.isFlipped;
            }
        }
    }
}
