/*
 * Shows a story step's speaker and line in a bubble. PreInitialize resolves story variables in the
 * step's title and body and measures the body. Initialize then writes both into the text fields,
 * publishes the combined line and primes the typewriter. PreInitialize has to run first, because
 * Initialize only reads the strings it stored. AppearAnimation and DisappearAnimation tween alpha,
 * scale and anchored position, with every duration multiplied by GameBalance's Asf0 scale. A
 * language change reruns PreInitialize and Initialize with the stored step.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogNonPlayerCharacterManager : MonoBehaviour
{
    private const float ANIMATION_DELAY_BEFORE_TYPING = 0.5f;

    private const float APPEAR_FADE_ANIMATION_LENGTH = 0.35f;
    private const float APPEAR_ANIMATION_LENGTH = 0.25f;
    private const float DISAPPEAR_ANIMATION_LENGTH = 0.25f;

    public bool enableMaxCriticalAspectRatioOffsetOverride = false;
    public Vector2 maxCriticalAspectRatioOffsetOverride = new Vector2(60.0f, 0.0f);

    public bool textTypeAnimation = true;
    public int maxTitleCharactersCount = 128;

    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textBody;
    public TextMeshProUGUI textBodyTypeAnimation;
    public int dialogOffsetY = 0;
    public bool isSmallFont = false;
    public Sprite bubbleSprite = null;

    private string _title = "";
    private string _body = "";

    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;

    private int _localizedTextLength = 0;

    private AcompStep _step = null;

    /// <summary>
    /// Stops early on a null step. The bubble sprite is swapped only when the step asks for a
    /// custom bubble, bubbleSprite is set and an Image is present.
    /// </summary>
    public void Initialize(AcompStep step)
    {
        _step = step;

        if (!InputDataIsValid())
        {
            return;
        }

        if (step.HasCustomBubble && null != bubbleSprite)
        {
            Image image = gameObject.GetComponent<Image>();
            if (null != image)
                image.sprite = bubbleSprite;
        }
        textTitle.overflowMode = TextOverflowModes.Truncate;
        textTitle.fontSizeMin = FONT_SIZE_SMALL;
        textTitle.SetText(_title, true);
        textBody.SetText(_body, true);

        // Joins the strings as title, colon, body, so "Guide" and "Hi" give "Guide: Hi".
        SceneStoryManager.localizedLine = _title + ": " + _body;

        if (textTypeAnimation)
        {
            textBodyTypeAnimation.GetComponent<AnimationTextType>().Initialize(_body);
        }
    }

    /// <summary>
    /// Only the appear and cached-appear phases tween; any other phase only starts the typewriter
    /// coroutine when typing is on.
    /// </summary>
    public void AppearAnimation(AnimationPhase TweenAnimationType)
    {
        if (textTypeAnimation)
        {
            StartCoroutine(PlayAnimationType());
        }

        if (TweenAnimationType == AnimationPhase.animationAppear)
        {
            // Fade.
            _canvasGroup.DOFade(1.0f, APPEAR_FADE_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetDelay(APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale());

            // Scale.
            _rectTransform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            // Grows from 0.7 to the aspect-dependent scale, after the same delay as the fade.
            _rectTransform.DOScale(DisplayTuning.LerpAspectLevelE(), APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetDelay(APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale());

            // Move.
            LayoutHelper.OffsetAnchoredPosition(_rectTransform, 50, 25);
            // The bubble is first shifted by (50, 25) and then tweened back by (-50, -25), so it
            // slides down-left and ends where it started.
            _rectTransform.DOAnchorPos(_rectTransform.anchoredPosition + new Vector2(-50f, -25f), APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetDelay(APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.InSine);
        }
        else if (TweenAnimationType == AnimationPhase.animationAppearCached)
        {
            // Fade.
            _canvasGroup.DOFade(1.0f, APPEAR_FADE_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetDelay(APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad);

            // Scale.
            if (DisplayTuning.LerpAspectLevelE() < 1f)
                _rectTransform.DOScale(DisplayTuning.LerpAspectLevelE(), 0f);

            // Move.
            LayoutHelper.OffsetAnchoredPosition(_rectTransform, 60, -20);
            // Same offset-then-return pattern: shifted by (60, -20) and eased back to its starting
            // position.
            _rectTransform.DOAnchorPos(_rectTransform.anchoredPosition + new Vector2(-60f, 20f), APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetDelay(APPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad);
        }
    }

    public void DisappearAnimation(AnimationPhase TweenAnimationType)
    {
        // Only the cached-disappear phase animates; other phases leave the bubble as it is.
        if (TweenAnimationType == AnimationPhase.animationDisappearCached)
        {
            _canvasGroup.DOFade(0, DISAPPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale());

            _rectTransform.DOScale(0.5f, DISAPPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale());

            // Slides 200 right and 40 down from where it is and does not come back, while
            // shrinking to half size.
            _rectTransform.DOAnchorPos(_rectTransform.anchoredPosition + new Vector2(200f, -40f), DISAPPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.InQuad);
        }
    }

    /// <summary>
    /// Returns the same scaled duration that DisappearAnimation uses for its tweens.
    /// </summary>
    public static float GetDisappearAnimationLength()
    {
        return DISAPPEAR_ANIMATION_LENGTH * GameBalance.Instance.GetAsf0Scale();
    }

    private const int FONT_SIZE_SMALL = 12;

    private void Awake()
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        // Starts fully transparent, so the bubble stays hidden until the appear fade raises the
        // alpha to 1.
        _canvasGroup.alpha = 0;

        // With typing on, the static body is made transparent; with typing off, the typewriter
        // object is disabled.
        if (textTypeAnimation)
            textBody.alpha = 0;
        else
            textBodyTypeAnimation.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnLanguageChange", new UnityAction(OnLocaleChanged));
    }

    private void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnLanguageChange", new UnityAction(OnLocaleChanged));
    }

    private void OnDestroy()
    {
        // DOKill(true) completes the canvas group tweens, while DOKill(false) kills the transform
        // tweens without completing them.
        _canvasGroup.DOKill(true);
        _rectTransform.DOKill(false);
    }

    private void OnLocaleChanged()
    {
        PreInitialize(_step);
        Initialize(_step);
    }

    private bool InputDataIsValid()
    {
        if (_step == null)
        {
            GameUtils.LogDebugIfOn("DialogNonPlayerCharacterManager.InputDataIsValid() - step is null.");
            return false;
        }
        return true;
    }

    public void PreInitialize(AcompStep step)
    {
        if (step != null)
        {
            _step = step;

            _title = StoryVariables.ResolvePercentVariables(_step.GetTitleText());
            _body = StoryVariables.ResolvePercentVariables(_step.GetBodyText());
            _body = GameUtils.CapitalizeFirstLetterAlt(_body);

            // The length is taken after variable resolution and the capitalization step, so it
            // counts the text that is actually shown.
            _localizedTextLength = _body.Length;
        }
    }

    public int GetLocalizedTextLength()
    {
        return _localizedTextLength;
    }

    private IEnumerator PlayAnimationType()
    {
        // The wait before typing uses the Asf1 scale, whereas the tween durations use Asf0.
        yield return new WaitForSeconds(ANIMATION_DELAY_BEFORE_TYPING * GameBalance.Instance.GetAsf1Scale());
        textBodyTypeAnimation.GetComponent<AnimationTextType>().PlayAnimation();
    }
}
