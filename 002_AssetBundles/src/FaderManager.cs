/*
 * Fades a full-screen child Image between transparent and opaque with DOTween, and can instead
 * play a sprite frame sequence on it through an ImageFrameAnimation component. Each public fade
 * works out a duration, asks PrepareFrameAnimation whether a custom fader is set up, then either
 * holds alpha at 1 while the frames play or tweens alpha directly. Completion goes through
 * OnFadeInFinished or OnFadeOutFinished, which run the stored callback once and clear it.
 * EnsureImage must run before faderImage is touched, and GetFaderState reports opaque, transparent
 * or busy by reading the current alpha.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
public class FaderManager : MonoBehaviour
{
	void Awake()
	{
		EnsureImage();
	}

	void Start () {
	}

	/// <summary>
	/// Found lazily by EnsureImage as the first Image on this object or its children.
	/// </summary>
	private Image faderImage;
	/// <summary>
	/// Already scaled when set through SetFadeInDuration or SetFadeOutDuration, so fades without an
	/// explicit duration use these values as they are.
	/// </summary>
	private float fadeInDuration=0.5f;
	private float fadeOutDuration=0.5f;

	/// <summary>
	/// One pending callback per direction; a new fade in the same direction replaces it before it
	/// has fired.
	/// </summary>
	private TweenCallback onFadeOutComplete;
	private TweenCallback onFadeInComplete;
	/// <summary>
	/// Captured once, when the image is first found, and restored after frame animations have
	/// forced the colour to white.
	/// </summary>
	Color savedColor=new Color(1.0f,1.0f,1.0f,1.0f);
	private AssetCustomFader customFader;
	private CustomFaderSettings customFaderSettings;

	/// <summary>
	/// Returns true only when a custom fader exists and setup succeeds. With no fader it clears the
	/// sprite so the plain alpha fade shows a solid colour. startProgress is the fraction of the
	/// fade already done and trims the frame list to match.
	/// </summary>
	private bool PrepareFrameAnimation(bool isFadeOut,float duration,float startProgress)
	{
		if(null!=customFader)
		{
			try
			{
				// White so the sprites draw in their own colours rather than tinted.
				ResetColorToWhite();

				// Destroying and re-adding the component gives each fade a fresh animation state.
				ImageFrameAnimation frameAnimation=this.gameObject.GetComponent<ImageFrameAnimation>();
				if(frameAnimation!=null)
				{
					Destroy(frameAnimation);
				}

				frameAnimation=gameObject.AddComponent<ImageFrameAnimation>();
				
				int framescount=customFader.frames.Count;

				if(startProgress<0.0001f)
				{
					startProgress=0;
					frameAnimation.framesSD=customFader.frames.ToArray();	
				}else{


					// Example: 20 frames at startProgress 0.25 gives (int)(20*0.75)=15 frames,
					// with at least 1 kept.
					framescount=(int)(framescount*(1.0f-startProgress));
					if(framescount<=0)
						framescount=1;
					frameAnimation.framesSD=new Sprite[framescount];
					
					// When reverseDirection is true the first frames are kept. Otherwise the last
					// ones are kept, e.g. indices 5..19 for 15 of 20.
					if(customFader.reverseDirection)
					{
						for(int nnn=0;nnn<framescount;++nnn)
						{
							frameAnimation.framesSD[nnn]=customFader.frames[nnn];			
						}
					}else{
						for(int nnn=0;nnn<framescount;++nnn)
						{
							frameAnimation.framesSD[nnn]=customFader.frames[nnn+customFader.frames.Count-framescount];			
						}
					}
				}
				frameAnimation.forceUpdateOnEnable=true;

				frameAnimation.forcedVersion=2;

				// Zero only when the full, untrimmed frame list is empty.
				if(framescount>0)
				{
					if(customFaderSettings!=null && customFaderSettings.forcedAnimationTime>0)
					{
						if(duration<=customFaderSettings.forcedAnimationTime)
						{
							if(!isFadeOut)
							{
								frameAnimation.pauseFrame=framescount-1;	//fading in - let's hold on the last frame
								// The hold lasts idleFramesToWaitForSafeCollision frame slots.
								// Example: duration 1.0, 10 frames, 2 idle frames gives a pause of
								// 0.2 and an interval of (1.0-0.2)/10=0.08.
								frameAnimation.pauseTime=(duration/framescount)*customFaderSettings.idleFramesToWaitForSafeCollision;
							}else{
								frameAnimation.pauseFrame=0;	//fading out - let's start with pause on the first frame
								frameAnimation.pauseTime=(duration/framescount)*customFaderSettings.idleFramesToWaitForSafeCollision;
							}
							frameAnimation.frameChangeInterval=(duration-frameAnimation.pauseTime)/framescount;


							if(frameAnimation.frameChangeInterval<=0)
								frameAnimation.frameChangeInterval=1.0f/24.0f;

						}
						else
						{
							//fade needs to be sped up

							if(!isFadeOut)
							{
								frameAnimation.pauseFrame=framescount-1;	//fading in - let's hold on the last frame
								frameAnimation.pauseTime=1000000; //pause lasts until the end of fade - by that time ImageFrameAnimation script should be dead
								// The frames run within forcedAnimationTime, then hold on the last
								// frame for the rest of the fade.
								frameAnimation.frameChangeInterval=customFaderSettings.forcedAnimationTime/framescount;
							}else{
								frameAnimation.pauseFrame=0;	//fading out - pause only at first frame
								// The extra time beyond forcedAnimationTime goes into the opening
								// pause. Example: duration 1.2, forced 1, 10 frames, 2 idle gives
								// a pause of 0.2+0.2=0.4 and an interval of (1.2-0.4)/10=0.08.
								frameAnimation.pauseTime=duration-customFaderSettings.forcedAnimationTime+(customFaderSettings.forcedAnimationTime/framescount)*customFaderSettings.idleFramesToWaitForSafeCollision;
								frameAnimation.frameChangeInterval=(duration-frameAnimation.pauseTime)/framescount;
							}

							// A non-positive interval falls back to 24 frames per second.
							if(frameAnimation.frameChangeInterval<=0)
								frameAnimation.frameChangeInterval=1.0f/24.0f;
						}
					}else{
						// Reached when settings are null or forcedAnimationTime is not positive.
						// With null settings the dereference throws, and the catch turns that into
						// a plain alpha fade.
						if(!isFadeOut)
						{
							frameAnimation.pauseFrame=framescount-1;	//fading in - let's hold on the last frame
							frameAnimation.pauseTime=(duration/framescount)*customFaderSettings.idleFramesToWaitForSafeCollision;
						}else{
							frameAnimation.pauseFrame=0;	//fading out - let's start with pause on the first frame
							frameAnimation.pauseTime=(duration/framescount)*customFaderSettings.idleFramesToWaitForSafeCollision;
						}
						frameAnimation.frameChangeInterval=(duration-frameAnimation.pauseTime)/framescount;


						if(frameAnimation.frameChangeInterval<=0)
							frameAnimation.frameChangeInterval=1.0f/24.0f;
					}
				}else{
					frameAnimation.frameChangeInterval=1.0f/24.0f;
				}

				// Fade-out plays the frames in the opposite order to fade-in.
				if(isFadeOut)
				{
					frameAnimation.reverseDirection=!customFader.reverseDirection;
				}else{
					frameAnimation.reverseDirection=customFader.reverseDirection;
				}
				frameAnimation.isLooped=false;
				return true;
			}catch(Exception e)
			{
				// Any failure removes the component and returns false, so the caller falls back to
				// an alpha tween.
				ClearFrameAnimation();
				GameUtils.LogException3(e);
			}
		}else{
			faderImage.sprite=null;
		}
		return false;
	}

	/// <summary>
	/// Leaves the image with no sprite, in the saved RGB, at alpha 0.
	/// </summary>
	private void ClearFrameAnimation()
	{
		if(null!=faderImage)
		{
			try
			{
				ImageFrameAnimation frameAnimation=this.gameObject.GetComponent<ImageFrameAnimation>();
				if(frameAnimation!=null)
				{
					Destroy(frameAnimation);
				}

			}catch(Exception e)
			{
				GameUtils.LogException3(e);
			}
			
			faderImage.sprite=null;


			RestoreSavedColor();
			SetTransparent();
		}
	}

	private void ResetColorToWhite()
	{
		if(null!=faderImage)
		{
			faderImage.color=new Color(1.0f,1.0f,1.0f,1.0f);
		}
	}
	
	/// <summary>
	/// DOKill(false) stops tweens without completing them, so the finish handlers do not run;
	/// stored callbacks stay set.
	/// </summary>
	public void Reset()
	{
		EnsureImage();
		faderImage.gameObject.SetActive(false);
		faderImage.DOKill(false);
		SetCustomFader(null,null);
	}

	private void EnsureImage()
	{
		if(null==faderImage)
		{
			faderImage=this.gameObject.GetComponentInChildren<Image>();
			SaveCurrentColor();
		}
	}

	private void SaveCurrentColor()
	{
		if(null!=faderImage)
		{
			savedColor=faderImage.color;
		}
	}

	private void RestoreSavedColor()
	{
		if(null!=faderImage)
		{
			faderImage.color=savedColor;
		}

	}

	private void SetTransparent()
	{
		if(null!=faderImage)
		{
			Color imgcol=new Color(1f,1f,1f,1f);
			imgcol.r=faderImage.color.r;
			imgcol.g=faderImage.color.g;
			imgcol.b=faderImage.color.b;
			imgcol.a=0f;
			faderImage.color=imgcol;
		}
	}

	/// <summary>
	/// Clears the callback after calling it so it fires only once.
	/// </summary>
	private void OnFadeInFinished()
	{
		if(null!=onFadeInComplete)
		{
			onFadeInComplete();
			onFadeInComplete=null;
		}
	}

	private void OnFadeOutFinished()
	{
		
		// Frame animation and sprite are removed before the image is hidden, so the next fade
		// starts plain.
		ClearFrameAnimation();

		faderImage.gameObject.SetActive(false);
		if(null!=onFadeOutComplete)
		{
			onFadeOutComplete();
			onFadeOutComplete=null;
		}
	}
	
	public void SetFadeOutDuration(float duration)
	{
		// Scaled when set; example: 0.5 with a scale of 2 stores 1.0.
		fadeOutDuration=duration*GameBalance.Instance.GetAsf2Scale();
	}
	
	public void SetFadeInDuration(float duration)
	{
		fadeInDuration=duration*GameBalance.Instance.GetAsf2Scale();
	}
	
	public float GetFadeInDuration()
	{
		return fadeInDuration;
	}
	
	public float GetFadeOutDuration()
	{
		return fadeOutDuration;
	}

	public void FadeIn(TweenCallback onComplete=null)
	{
		// -1 selects the stored, already scaled fadeInDuration.
		FadeInWithCustomFader(-1,onComplete);
	}

	public void FadeOut(TweenCallback onComplete=null)
	{
		FadeOutWithCustomFader(-1,onComplete);
	}

	public void FadeInWithCustomFader(float duration,TweenCallback onComplete=null)
	{
		EnsureImage();
		float fadeTime=fadeInDuration;
		// Zero or negative also keeps the stored duration.
		if(duration>0)
			fadeTime=duration*GameBalance.Instance.GetAsf2Scale();
		if(PrepareFrameAnimation(false,fadeTime,0.0f))
		{
			faderImage.DOKill(false);
			onFadeInComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			// Start and end alpha are both 1, so the frames carry the visual and the tween only
			// times the completion callback.
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,1.0f,fadeTime,Ease.InSine,OnFadeInFinished);
		}else{
			onFadeInComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.SnapAlphaThenFade(faderImage,0.0f,1.0f,fadeTime,Ease.InSine,OnFadeInFinished);
		}
	}

	public void FadeIn(float duration,TweenCallback onComplete=null)
	{
		EnsureImage();
		onFadeInComplete=onComplete;
		faderImage.gameObject.SetActive(true);
		// A negative duration uses the stored value; any other value is scaled first.
		if(duration<0)
		{
			ImageExtensions.SnapAlphaThenFade(faderImage,0.0f,1.0f,fadeInDuration,Ease.InSine,OnFadeInFinished);
		}else{
			ImageExtensions.SnapAlphaThenFade(faderImage,0.0f,1.0f,duration*GameBalance.Instance.GetAsf2Scale(),Ease.InSine,OnFadeInFinished);
		}
	}

	public void FadeIn(Ease ease,TweenCallback onComplete=null)
	{
		EnsureImage();
		onFadeInComplete=onComplete;
		faderImage.gameObject.SetActive(true);
		ImageExtensions.SnapAlphaThenFade(faderImage,0.0f,1.0f,fadeInDuration,ease,OnFadeInFinished);
	}

	public void FadeOutFromCurrent(TweenCallback onComplete=null)
	{
		EnsureImage();
		// Current alpha sets how much of the fade-out is done; alpha 0.6 gives progress 0.4, so
		// fewer frames play.
		if(PrepareFrameAnimation(true,fadeOutDuration,1f-faderImage.color.a))
		{
			faderImage.DOKill(false);
			onFadeOutComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,1.0f,fadeOutDuration,Ease.InSine,OnFadeOutFinished);
		}else{
			onFadeOutComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			// Tweens from whatever alpha the image has now.
			ImageExtensions.FadeAlphaTo(faderImage,0.0f,fadeOutDuration,Ease.InSine,OnFadeOutFinished);
		}
	}
	 
	public void FadeOut(float duration,TweenCallback onComplete=null)
	{
		EnsureImage();
		onFadeOutComplete=onComplete;
		faderImage.gameObject.SetActive(true);
		if(duration<0)
		{
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,0.0f,fadeOutDuration,Ease.InSine,OnFadeOutFinished);
		}else{
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,0.0f,duration*GameBalance.Instance.GetAsf2Scale(),Ease.InSine,OnFadeOutFinished);
		}
	}
	
	public void FadeOut(Ease ease,TweenCallback onComplete=null)
	{
		EnsureImage();
		onFadeOutComplete=onComplete;
		faderImage.gameObject.SetActive(true);
		ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,0.0f,fadeOutDuration,ease,OnFadeOutFinished);
	}

	public void FadeInFromCurrent(TweenCallback  onComplete=null)
	{
		EnsureImage();
		// Here alpha itself is the progress already made towards opaque.
		if(PrepareFrameAnimation(false,fadeInDuration,faderImage.color.a))
		{
			faderImage.DOKill(false);
			onFadeInComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,1.0f,fadeInDuration,Ease.InSine,OnFadeInFinished);
		}else{
			onFadeInComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.FadeAlphaTo(faderImage,1.0f,fadeInDuration,Ease.InSine,OnFadeInFinished);
		}
	}

	public void SetCustomFader(AssetCustomFader fader,CustomFaderSettings settings)
	{
		// Clearing before the swap keeps the old fader's frames from lingering on the image.
		ClearFrameAnimation();
		
		customFader=fader;
		customFaderSettings=settings;
	}

	public void FadeOutWithCustomFader(float duration,TweenCallback onComplete=null)
	{
		EnsureImage();
		float fadeTime=fadeOutDuration;
		if(duration>0)
			fadeTime=duration*GameBalance.Instance.GetAsf2Scale();
		if(PrepareFrameAnimation(true,fadeTime,0.0f))
		{
			faderImage.DOKill(false);
			onFadeOutComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,1.0f,fadeTime,Ease.InSine,OnFadeOutFinished);
		}else{
			onFadeOutComplete=onComplete;
			faderImage.gameObject.SetActive(true);
			ImageExtensions.SnapAlphaThenFade(faderImage,1.0f,0.0f,fadeTime,Ease.InSine,OnFadeOutFinished);
		}
	}
	
	public bool IsBusy()
	{
		return (GetFaderState()==SurfaceMode.busy);
	}
	
	public SurfaceMode GetFaderState()
	{
		EnsureImage();
		// Approximately tolerates float error; any alpha strictly between the two ends counts as
		// busy.
		if(Mathf.Approximately(faderImage.color.a,1.0f))
		{
			return SurfaceMode.opaque;
		}else if(Mathf.Approximately(faderImage.color.a,0.0f))
		{
			return SurfaceMode.transparent;
		}
		return SurfaceMode.busy;
	}
}
