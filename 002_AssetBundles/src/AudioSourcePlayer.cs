/*
 * Plays one clip on a child AudioSource through a mixer group and fades the group's exposed volume
 * parameter, named after the group plus "Vol", with DOTween. Update counts remainingTime down each
 * frame and marks the player wasted once time is up, the source is silent and no delayed start is
 * pending; if a bundle name was given, it then dispatches that name so the resource can be
 * released. Kill fades out or stops at once and cancels a pending delayed start. OnDestroy stops
 * playback, the delay coroutine and every tween this player created.
 */
using DG.Tweening;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;

public class AudioSourcePlayer : MonoBehaviour
{
    private AudioChannel sourceType;
    private CombatState sourceState;
    private AudioSource source;

    private float remainingTime;
    private string clipName;

    private bool bIsDelayedStart;
    private bool bISFadeDstStart;

    private Coroutine fadeDstStartCoroutine;
    private bool isPaused;

    List<Tween> AllocatedTweens = new List<Tween>();

    /// <summary>
    /// Call this once before anything else: the other methods read source, and Update only reports
    /// wasted while source is null.
    /// </summary>
    public void Initialize(AudioChannel type, AudioMixerGroup mixer, AudioClip clip, bool bIsLooping, float fadeInSec, float startDelay = 0f, string loadedBundleName = null)
    {
        sourceState = CombatState.playing;
        clipName = loadedBundleName;
        
        source = gameObject.GetComponentInChildren<AudioSource>();
        sourceType = type;

        source.clip = clip;
        source.loop = bIsLooping;

        source.outputAudioMixerGroup = mixer;

        //init volume
        if (fadeInSec < 0.001f)
        {
            // The parameter belongs to the whole mixer, so this also changes the volume of any
            // other player routed through the same group.
            source.outputAudioMixerGroup.audioMixer.SetFloat(mixer.name + "Vol", AppConfig.MinVolume);
        }
        else
        {
            source.outputAudioMixerGroup.audioMixer.SetFloat(mixer.name + "Vol", AppConfig.MinDecibels);
            var tween = source.outputAudioMixerGroup.audioMixer.DOSetFloat(
                                                                    mixer.name + "Vol", 
                                                                    AppConfig.MinVolume, 
                                                                    fadeInSec).
                                                                    SetEase(Ease.OutQuad);
            AllocatedTweens.Add(tween);
        }

        //check loop
        if (!bIsLooping)
        {
            //not loop, use clips  time
            remainingTime = source.clip.length;
        }
        else
        {
            //for phantom object
            remainingTime = 1e6f;
        }

        //check start delay
        if (startDelay > 0.0001f)
        {
            // This flag stops Update from ending the player during the delay. With a 2 s clip and
            // a 3 s delay, remainingTime reaches zero before Play is called.
            bISFadeDstStart = true;
            fadeDstStartCoroutine = StartCoroutine(PL_FadeDstStartCoroutine(startDelay));
        }
        else
        {
            source.Play();
        }

    }

    // Update is called once per frame
    public void Update()
    {
        if (null == source)
        {
            sourceState = CombatState.wasted;
            return;
        }


        // All four checks must hold. The state check makes the dispatch happen only once, even
        // though the condition stays true on later frames.
        if (remainingTime <= 0f && !source.isPlaying && sourceState != CombatState.wasted && !bISFadeDstStart)
        {
            sourceState = CombatState.wasted;
            if (clipName != null)
                EventDispatcher.Instance.Dispatch(clipName, 0f);
        }
        else
        {
            // The countdown also runs during a start delay, so the delay uses up part of the
            // clip's time.
            if (!isPaused)
                remainingTime -= Time.deltaTime;
        }
    }

    public AudioChannel GetSourceType()
    {
        return sourceType;
    }

    public void Destroy()
    {
        GameObject.Destroy(gameObject);
    }

    public AudioMixerGroup GetMixerGroup()
    {
        return source.outputAudioMixerGroup;
    }

    private void OnDestroy()
    {
        source.Stop();
        if (fadeDstStartCoroutine != null)
        {
            StopCoroutine(fadeDstStartCoroutine);
            fadeDstStartCoroutine = null;
        }
        KillAllTweens();
    }

    void OnAllClipsPlayed()
    {
        source.Stop();
    }

    /// <summary>
    /// A fade-out keeps the state as killing for fadeOutSec, because remainingTime is set to that
    /// length. Passing bForgetClipName drops the release event.
    /// </summary>
    public void Kill(float fadeOutSec, bool bForgetClipName = false)
    {
        if (bForgetClipName)
        {
            clipName = null;
        }

        if (fadeOutSec > 0.001f)
        {
            sourceState = CombatState.killing;
            remainingTime = fadeOutSec;
            var tween = source.outputAudioMixerGroup.audioMixer.DOSetFloat(
                                            source.outputAudioMixerGroup.name + "Vol",
                                            AppConfig.MinDecibels,
                                            fadeOutSec).
                                            SetEase(Ease.InCubic).
                                            OnComplete(OnAllClipsPlayed);
            AllocatedTweens.Add(tween);
        }
        else
        {
            remainingTime = 0f;
            source.Stop();
        }

        // This blocks a pending delayed start from calling Play after the kill.
        bIsDelayedStart = true;
    }

    IEnumerator PL_FadeDstStartCoroutine(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);

        while (isPaused)
            yield return null;

        if (!bIsDelayedStart)
            source.Play();

        bISFadeDstStart = false;
    }

    public string GetSourceName()
    {
        return source.clip.name;
    }

    /// <summary>
    /// Tweens are killed so none of them keeps writing to the mixer or calls OnAllClipsPlayed on a
    /// destroyed source.
    /// </summary>
    private void KillAllTweens()
    {
        for (int i = 0; i < AllocatedTweens.Count; i++)
        {
            AllocatedTweens[i].Kill();
        }
        AllocatedTweens.Clear();
    }

    public CombatState GetSourceState()
    {
        return sourceState;
    }

    public void Pause()
    {
        // The flag freezes the countdown in Update. Without it, remainingTime would run out during
        // a long pause.
        isPaused = true;
        source.Pause();
    }

    public void Resume()
    {
        isPaused = false;
        source.UnPause();
    }
}
