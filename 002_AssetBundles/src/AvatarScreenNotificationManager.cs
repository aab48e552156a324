/*
 * Waits five seconds, fades this object's CanvasGroup to zero alpha over one second, then
 * deactivates it, once, from Start.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AvatarScreenNotificationManager : MonoBehaviour
{
    public TextMeshProUGUI notificationText;

    private CanvasGroup notificationCanvasGroup;
    private void Awake()
    {
        // A CanvasGroup must be on this object, because the fade and the cleanup both use this
        // cached reference.
        notificationCanvasGroup = gameObject.GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        StartCoroutine(FadeOut());
    }

    private void OnDestroy()
    {
        // Stops the fade if the object is destroyed mid-tween.
        notificationCanvasGroup.DOKill();
    }

    private IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(5);
        notificationCanvasGroup.DOFade(0, 1f);
        // Matches the tween's one-second length, so the object hides after it is fully
        // transparent.
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }

    public void SetNotificationText(string text)
    {
        notificationText.SetText(text, false);
    }

    public void Initialize(string text)
    {
        notificationText.SetText(text, true);
    }
}
