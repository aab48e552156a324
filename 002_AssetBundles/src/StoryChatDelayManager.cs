using DG.Tweening;
using UnityEngine;

/// <summary>
/// The typing indicator shown in the story chat while a message is being "written": it faces the
/// speaker's side (SetScaleX) and fades out before the message bubble appears.
/// </summary>
public class StoryChatDelayManager : MonoBehaviour
{
    public float fadeOutTime = 0.35f;

    public void SetScaleX(float x)
    {
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    public void FadeOut()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (null != canvasGroup)
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(0, fadeOutTime);
        }
    }
}
