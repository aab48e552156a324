/*
 * Arm sets a destination and enables the component; the next OnRenderImage sends the frame to the
 * screen and that texture, then clears the target and disables itself, so callers poll
 * CaptureDone.
 */
using UnityEngine;

public class EnvCaptureBlit : MonoBehaviour
{
    RenderTexture target = null;
    bool captured = false;

    public void Arm(RenderTexture dst)
    {
        target = dst;
        // Reset so CaptureDone reports only this arming's result.
        captured = false;
        enabled = true;
    }

    public void Disarm()
    {
        target = null;
        enabled = false;
    }

    public bool CaptureDone() => captured;

    void Awake()
    {
        enabled = false; // 기본 대기
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest) => DoCaptureRT(src, dest);

    void DoCaptureRT(RenderTexture src, RenderTexture dest)
    {
        // 1) 화면 표시
        Graphics.Blit(src, dest);
        // 2) 캡처 타겟에 복사 (최초 1회만)
        if (target != null)
        {
            try
            {
                Graphics.Blit(src, target);
                captured = true;
            }
            catch (System.Exception e)
            {
                GameUtils.LogException3(e);
            }
            // Runs even when the copy throws, so an armed frame is never retried.
            target = null;
            enabled = false;
        }
    }
}
