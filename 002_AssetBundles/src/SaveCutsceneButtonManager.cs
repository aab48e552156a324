/*
 * Fades a CanvasGroup in over half a second on each enable and counts seconds while enabled.
 * Fade-out calls stop the running tween, fade to zero over a quarter second, then deactivate the
 * object after that wait. Deactivate calls switch it off at once. Pointer and touch queries pass
 * this object to GameUtils.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SaveCutsceneButtonManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and null if no CanvasGroup is attached; then fades are skipped but timing and
    /// deactivation still run.
    /// </summary>
    private CanvasGroup m_CanvasGroup;
    private float m_TimeVisible = 0.0f;
    private const float m_FadeInTime = 0.5f;
    private const float m_FadeOutTime = 0.25f;

    private void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    public float GetVisibilityTime()
    {
        return m_TimeVisible;
    }

    public float GetVisibleSeconds()
    {
        return m_TimeVisible;
    }

    public float GetElapsedTime()
    {
        return m_TimeVisible;
    }

    private void OnEnable()
    {
        // Reset on every enable, so the getters give time since the latest show.
        m_TimeVisible = 0.0f;

        if ( null != m_CanvasGroup )
        {
            m_CanvasGroup.alpha = 0.0f;
            m_CanvasGroup.DOFade( 1.0f, m_FadeInTime );
        }
    }

    public void Hide()
    {
        StartCoroutine( HideRoutine() );
    }

    private IEnumerator HideRoutine()
    {
        if ( null != m_CanvasGroup )
        {
            // False stops the fade-in without completing it, so a button at alpha 0.6 fades from
            // 0.6 to 0.
            m_CanvasGroup.DOKill( false );
            m_CanvasGroup.DOFade( 0.0f, m_FadeOutTime );
        }

        // Matches the tween's 0.25 s, so the object goes inactive as alpha reaches zero.
        yield return new WaitForSeconds( m_FadeOutTime );

        gameObject.SetActive( false );
    }

    public void BeginDeactivate()
    {
        StartCoroutine( DeactivateRoutine() );
    }

    private IEnumerator DeactivateRoutine()
    {
        gameObject.SetActive( false );

        yield break;
    }

    public void BeginDeactivateNow()
    {
        StartCoroutine( DeactivateRoutine() );
    }

    public void BeginFadeOut()
    {
        StartCoroutine( FadeOutRoutine() );
    }

    private IEnumerator FadeOutRoutine()
    {
        if ( null != m_CanvasGroup )
        {
            m_CanvasGroup.DOKill( false );
            m_CanvasGroup.DOFade( 0.0f, m_FadeOutTime );
        }

        yield return new WaitForSeconds( m_FadeOutTime );

        gameObject.SetActive( false );
    }

    public void BeginFadeOutQuick()
    {
        StartCoroutine( FadeOutRoutine() );
    }

    private void Update()
    {
        // Update does not run on an inactive object, so hidden time is never counted.
        m_TimeVisible += Time.deltaTime;
    }

    private void OnDestroy()
    {
        if ( null != m_CanvasGroup )
        {
            // True jumps any running fade to its end value before the object is destroyed.
            m_CanvasGroup.DOKill( true );
        }
    }

    public bool IsTouchPointerOverObject()
    {
        return GameUtils.IsTouchOverObject( gameObject );
    }

    public bool IsMousePointerOverObject()
    {
        return GameUtils.IsPointerOverObject( gameObject );
    }

    public bool IsMouseOverButton()
    {
        return GameUtils.IsPointerOverObject( gameObject );
    }

    public bool IsMouseOverButtonAlt()
    {
        return GameUtils.IsPointerOverObject( gameObject );
    }

    public bool IsTouchOverButton()
    {
        return GameUtils.IsTouchOverObject( gameObject );
    }

    public bool IsPointerOverAnyObject()
    {
        return GameUtils.IsPointerOverObject( gameObject );
    }

    private void Start()
    {
    }
}
