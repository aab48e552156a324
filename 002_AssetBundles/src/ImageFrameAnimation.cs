/*
 * Plays a sprite array on this object's Image and on any extra Images, stepping frames in Update
 * on a pooled DecayingPoolItem timer. Awake gathers the target images, may swap in HD sprites and
 * records the base color. OnEnable rewinds the step index, counters and timer, then calls Update
 * at once so a frame shows without waiting a tick. Each later Update waits out the start delay and
 * any pause, advances when the timer expires, computes the fade alpha and writes sprite and color
 * to every target. OnDestroy returns the timer to its pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ImageFrameAnimation : MonoBehaviour
{
    /// <summary>
    /// Frame sequence; on tall screens Awake may replace this array with HD sprites, and all later
    /// code indexes whatever it holds.
    /// </summary>
    public Sprite[] framesSD;
    public List<Image> additionalAffectedImages = new List<Image>();

    /// <summary>
    /// Seconds per frame.
    /// </summary>
    public float frameChangeInterval = 0.0416f;

    /// <summary>
    /// Frame at which the animation pauses for pauseTime; -1 disables the pause.
    /// </summary>
    public int pauseFrame = -1;

    /// <summary>
    /// Optional start animation from a random frame.
    /// </summary>
    public bool randomFrameOnEnable = false;

    /// <summary>
    /// If bigger than 0 this fade will be applied to the first frames.
    /// </summary>
    public int fadeInFrames = 0;

    /// <summary>
    /// If bigger than 0 this fade will be applied to the last frames.
    /// </summary>
    public int fadeOutFrames = 0;

    /// <summary>
    /// Whether the animation loops.
    /// </summary>
    public bool isLooped = true;

    /// <summary>
    /// Always advance one frame per step instead of catching up skipped frames.
    /// </summary>
    public bool disableTimeCorrection = false;

    /// <summary>
    /// Play the frames in reverse order.
    /// </summary>
    public bool reverseDirection = false;

    /// <summary>
    /// Seconds to stay on the pause frame.
    /// </summary>
    public float pauseTime;

    /// <summary>
    /// Where one of the old versions should be forced to compare behaviors.
    /// </summary>
    public int forcedVersion = -1;
    /// <summary>
    /// Step index into framesSD; the sprite drawn is this index or its mirror when playing
    /// backwards.
    /// </summary>
    private int localFrameCount = 0;
    /// <summary>
    /// Seconds of pause still left, despite the name; -1 or below means no pause is running.
    /// </summary>
    private float pausedFramesLeft = -1f;
    private Image imageComponent;
    /// <summary>
    /// Pooled timer, created once by ResetLocalAccumulator and released in OnDestroy.
    /// </summary>
    private DecayingPoolItem m_lAccumulator;
    /// <summary>
    /// Counts yoyo turnarounds; an odd value mirrors the drawn index so the sequence plays back.
    /// </summary>
    private int frameCnt = 0;
    private List<Image> imagesToAffect = new List<Image>();
    /// <summary>
    /// Base color from the own Image in Awake; every alpha written later is scaled by its alpha.
    /// </summary>
    private Color imageColorReference;
    private float delayTimeLeft;
    /// <summary>
    /// Set when a step reaches the last frame; Update stops stepping only when neither isLooped nor
    /// yoyo is set.
    /// </summary>
    private bool justStopped = false;
    /// <summary>
    /// On the first Update after enabling, the current index is drawn without advancing.
    /// </summary>
    private bool isFirstUpdate = true;
    
    /// <summary>
    /// Seconds to wait before the animation starts.
    /// </summary>
    public float delayAtStart = 0f;

    /// <summary>
    /// Deactivate the GameObject when the last frame is reached.
    /// </summary>
    public bool disableOnComplete = false;
    
    /// <summary>
    /// Hide the images until the animation shows its first frame.
    /// </summary>
    public bool invisibleAtStart;
    
    /// <summary>
    /// Define if it goes back and forth.
    /// </summary>
    public bool yoyo = false;
    
    /// <summary>
    /// May be needed for editor viewing.
    /// </summary>
    public bool forceUpdateOnEnable = false;

    /// <summary>
    /// Shared by all instances; a value above 0 replaces forcedVersion in Update.
    /// </summary>
    private static int animationSystemVersionOverride = -1;
	
    private void Awake() {
        delayTimeLeft = delayAtStart;

        ResetLocalAccumulator();

        imageComponent = GetComponent<Image>();
            
        // Without an Image the component stays inert, since Update also returns while
        // imageComponent is null.
        if (null == imageComponent)
        {
            return;
        }
        imageColorReference = imageComponent.color;
            
        imagesToAffect.Clear();
        for (int i = 0; i < additionalAffectedImages.Count; ++i)
        {
            imagesToAffect.Add(additionalAffectedImages[i]);
        }
        // The own Image is added last, after the extra images.
        imagesToAffect.Add(GetComponent<Image>());

        if (DisplayTuning.IsScreenTallerThan1200() && null != framesSD && 0 < framesSD.Length)
        {
            Sprite[] newsprites = new Sprite[framesSD.Length];
            for (int i=0; i < framesSD.Length; i++)
            {
                // A name containing "@SD" is loaded from Resources with every "SD" replaced by
                // "HD"; if the load fails, the SD sprite stays in place.
                if (null != framesSD[i] && framesSD[i].name.Contains("@SD"))
                {
                    string filename = framesSD[i].name.Replace("SD", "HD");
                    newsprites[i] = Resources.Load<Sprite>(filename);
                    if (null == newsprites[i])
                    {
                        GameUtils.LogDebugIfEnabled("ImageFrameAnimation - could not load HD sprite:" + filename);
                        newsprites[i] = framesSD[i];
                    }
                }
                else
                {
                    newsprites[i] = framesSD[i];    
                }
            }
            framesSD = newsprites;
        }
        
        
        // Hiding applies only in play mode, so the sprite stays visible while editing.
        if (invisibleAtStart && Application.isPlaying)
        {
            for(int i=0; i<imagesToAffect.Count; i++)
            {
                imagesToAffect[i].sprite = null;
                imagesToAffect[i].color = new Color(imageColorReference.r, imageColorReference.g, imageColorReference.b, 0);
            }
        }
    }

    /// <summary>
    /// Creates the pooled timer only when none exists, so Awake and OnEnable share the same
    /// instance.
    /// </summary>
    private void ResetLocalAccumulator()
    {
        if (null == m_lAccumulator)
        {
            m_lAccumulator = DecayingPoolItem.CreateDefaultEntry(true);
        }
    }

    void OnEnable() {
        frameCnt = 0;
        justStopped = false;
        
        // A random start index is used only for looped animations; otherwise playback always
        // starts at frame 0.
        if (randomFrameOnEnable && null != framesSD && 0 < framesSD.Length && isLooped)
        {
            localFrameCount = GameUtils.RandomIntRange(0, framesSD.Length);
        }
        else
        {
            localFrameCount = 0;
        }
        
        delayTimeLeft = delayAtStart;
        
        // Repeated here because re-enabling restarts the animation, which would otherwise show the
        // last drawn frame during the start delay.
        if (invisibleAtStart && Application.isPlaying)
        {
            for(int i=0; i<imagesToAffect.Count; i++)
            {
                imagesToAffect[i].sprite = null;
                imagesToAffect[i].color = new Color(imageColorReference.r, imageColorReference.g, imageColorReference.b, 0);
            }
        }
        
        isFirstUpdate = true;
        ResetLocalAccumulator();
            
        m_lAccumulator.ResetTo(frameChangeInterval);
            
        // The active version is always 2 or more, so any pause left over from before disabling is dropped.
        pausedFramesLeft = -1;
            
        //to force it to update its state now
        Update();
    }

    public static void SetAnimationSystemVersionOverride(int val)
    {
        animationSystemVersionOverride = val;
    }
    
    void Update() {
        // The delay counts down while Update returns, except on the first update when
        // forceUpdateOnEnable is set, which lets the call from OnEnable draw its frame.
        if(delayTimeLeft > 0)
        {
            delayTimeLeft -= Time.deltaTime;
            if(!isFirstUpdate || !forceUpdateOnEnable)
            {
                return;
            }
        }
        
        if (!isLooped && !yoyo && justStopped)
        {
            return;
        }

        if (null == m_lAccumulator)
        {
            return;
        }

        if (null == imageComponent)
        {
            return;
        }
        
        if (framesSD == null || framesSD.Length == 0)
        {
            return;
        }

        // While pausing, the countdown runs; once it drops below zero the timer restarts so the
        // next step waits a full interval.
        if (pausedFramesLeft > 0)
        {
            pausedFramesLeft -= Time.deltaTime;
            if (pausedFramesLeft < 0f)
            {
                m_lAccumulator.ResetTo(frameChangeInterval);
            }
            else
            {
                return;
            }
        }

        int previousFrame = localFrameCount;
        
        int actualVersion = forcedVersion;
        if (animationSystemVersionOverride > 0)
        {
            actualVersion = animationSystemVersionOverride;
        }
        // The version never drops below 2, so the newer pause check below is always the one
        // applied.
        if (actualVersion < 2)
        {
            actualVersion = 2;
        }

        if (m_lAccumulator.IsExpiredMirror() || isFirstUpdate)
        {
            if (!isFirstUpdate)
            {
                // The whole part of the timer's last ratio is added as extra frames, catching up
                // time lost to long ticks; disableTimeCorrection forces it to 0.
                int framesToSkipFirst = (int)m_lAccumulator.GetLastRatioFraction();
            
                if (actualVersion < 2 && localFrameCount > 0)
                {
                    framesToSkipFirst = 0;
                }
                if(disableTimeCorrection)
                    framesToSkipFirst = 0;
            
                int shifted = localFrameCount+1+framesToSkipFirst;
                if (localFrameCount + 1 + framesToSkipFirst >= framesSD.Length - 1)
                {
                    if(disableOnComplete && Application.isPlaying)
                        gameObject.SetActive(false);
                    
                    justStopped = true;
                }
                // Yoyo example with 10 frames: from index 9, shifted is 10, the index wraps to 0,
                // then moves to 1 with frameCnt 1, so the mirrored sprite 10-1-1 = 8 follows
                // sprite 9.
                localFrameCount = (localFrameCount + 1 + framesToSkipFirst) % framesSD.Length;
                if (justStopped && !isLooped && !yoyo)
                {
                    localFrameCount = framesSD.Length - 1;
                }
            
                if (shifted > framesSD.Length - 1 && yoyo)
                {
                    localFrameCount = localFrameCount+1;
                    frameCnt += 1;
                }
            }
            else
            {
                // The first update does not advance, but it still stops or disables when starting
                // on the last frame.
                if (localFrameCount >= framesSD.Length - 1)
                {
                    if (disableOnComplete && Application.isPlaying)
                        gameObject.SetActive(false);

                    justStopped = true;
                }
                localFrameCount = localFrameCount % framesSD.Length;
            }

            m_lAccumulator.ResetTo(frameChangeInterval);
            
            if (actualVersion < 2)
            {
                if (localFrameCount == pauseFrame)
                {
                    pausedFramesLeft = pauseTime;
                }
            }
            else if (localFrameCount == pauseFrame ||
                     previousFrame < pauseFrame && localFrameCount > pauseFrame )
            {
                pausedFramesLeft = pauseTime;
            }

            float finalColorAlpha = 1.0f;

            // Fade in with fadeInFrames 4: index 0 gives alpha 0, index 2 gives 0.5, and index 4
            // gives 1. The fade uses the step index, not the mirrored sprite index.
            if (fadeInFrames > 0 && localFrameCount <= fadeInFrames)
            {
                if (localFrameCount == 0)
                {
                    finalColorAlpha = 0;
                }
                else
                {
                    finalColorAlpha = ((float)localFrameCount / (float)fadeInFrames);
                }
            }
            else if (fadeOutFrames > 0 && localFrameCount >= framesSD.Length - fadeOutFrames)
            {
                if (localFrameCount == framesSD.Length - 1)
                {
                    finalColorAlpha = 0;
                }
                else
                {
                    finalColorAlpha = ((float)(framesSD.Length - localFrameCount) / (float)fadeOutFrames);
                }
            }

            finalColorAlpha *= imageColorReference.a;
            
            imageComponent.color = new Color(imageColorReference.r, imageColorReference.g, imageColorReference.b, finalColorAlpha);
            
            if (framesSD.Length > 0)
            {
                for (int i = 0; i < imagesToAffect.Count; i += 1)
                {
                    if (reverseDirection || frameCnt % 2 == 1)
                    {
                        int numFromBack = (framesSD.Length - 1 - localFrameCount);

                        // If the mirrored index would be negative, the forward index is used
                        // instead.
                        if (numFromBack >= 0)
                            imagesToAffect[i].sprite = framesSD[numFromBack % framesSD.Length];
                        else
                            imagesToAffect[i].sprite = framesSD[localFrameCount % framesSD.Length];
                    }
                    else
                        imagesToAffect[i].sprite = framesSD[localFrameCount % framesSD.Length];
                    
                    // A null entry in the frame array makes that image fully transparent instead
                    // of showing an empty sprite tinted with the fade alpha.
                    if (null == imagesToAffect[i].sprite)
                    {
                        imagesToAffect[i].color = new Color(imageColorReference.r, imageColorReference.g,
                            imageColorReference.b, 0);
                    }
                    else
                    {
                        imagesToAffect[i].color = new Color(imageColorReference.r, imageColorReference.g,
                            imageColorReference.b, finalColorAlpha);
                    }
                }
            }
        }

        isFirstUpdate = false;
    }

    private void OnDestroy() {
        // The timer goes back to its pool, and the field is cleared.
        DecayingPoolItem.ReleaseInstance(m_lAccumulator);
        m_lAccumulator = null;
    }
}
