/*
 * Shows a story logo at native size and fades its CanvasGroup in or out with DOTween, scaling the
 * static fade times by a debug multiplier.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryLogoManager : MonoBehaviour
{
    public Image logo;
    private CanvasGroup _canvasGroup;
    public static float animationAppearFadeTime = 2f;
    public static float animationDisappearFadeTime = 2f;
    
    public void AppearAnimation()
    {
        _canvasGroup.DOFade(1,animationAppearFadeTime * AppManager.Instance.debugSettings.GetStoryLogoFadeAnimationMultiplier(1f));
    }

    public void DisappearAnimation()
    {
        _canvasGroup.DOFade(0,animationDisappearFadeTime * AppManager.Instance.debugSettings.GetStoryLogoFadeAnimationMultiplier(1f));
    }
    
    public static float GetDisappearAnimationLength()
    {
        // This matches DisappearAnimation's duration, e.g. 2 s times a multiplier of 1.5 gives 3
        // s, so callers can wait out the fade.
        return animationDisappearFadeTime * AppManager.Instance.debugSettings.GetStoryLogoFadeAnimationMultiplier(1f);
    }

    public void Initialize(Sprite logoSprite)
    {
        logo.sprite = logoSprite;
        logo.SetNativeSize();
    }
    private void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        // The logo starts hidden until AppearAnimation runs, and Awake must run before any fade
        // call because it caches the group.
        _canvasGroup.alpha = 0;
    }

    private void OnEnable()
    {
        
    }

    private void Start()
    {
        
    }

    private void OnDisable()
    {
        
    }

    private void OnDestroy()
    {
        // Stops fades still running on the group.
        DOTween.Kill(_canvasGroup);
    }
}
