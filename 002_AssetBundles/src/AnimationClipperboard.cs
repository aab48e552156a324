/*
 * On every enable, resets the graphic to its open sprite and rest position, then runs a coroutine
 * that slides it sideways, swaps to the closed sprite with an optional sound, and slides it back.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class AnimationClipperboard : MonoBehaviour
{
    public Sprite openState;
    public Sprite closedState;
    public string sfxId;

    public int translationAmount = 300;
    public float animationTime = 1f;

    private UnityEngine.UI.Image image;

    private Vector2 startPos;
    private RectTransform actTransform;
    void Awake()
    {
        image = this.gameObject.GetComponent<UnityEngine.UI.Image>();
        actTransform = this.gameObject.GetComponent<RectTransform>();
        // Captured once before any tween, so each enable restarts from the same spot.
        startPos = actTransform.anchoredPosition;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    void OnEnable()
    {
            image.sprite = openState;
        LayoutHelper.SetAnchoredPosition(actTransform, (int)startPos.x, (int)startPos.y);

            StartCoroutine(ClipboardMovementOpen());
    }

    void OnDestroy()
    {
        if (actTransform != null)
        {
            actTransform.DOKill();
        }
    }

    IEnumerator ClipboardMovementOpen()
    {
        actTransform.DOAnchorPos(actTransform.anchoredPosition + new Vector2(translationAmount, 0), animationTime * 0.1f).SetEase(Ease.OutQuad);

        // The waits run alongside the tween: with animationTime 1, the slide-out ends at 0.1s and
        // the picture closes at 0.5s.
        yield return new WaitForSeconds(animationTime * 0.5f);

            if (sfxId != null && sfxId.Length > 0)
            {
                AudioManager.SharedInstance.PlaySfx(sfxId, false);
            }
            image.sprite = closedState;

            yield return new WaitForSeconds(animationTime * 0.3f);

            // Offsets from the current slid-out position, which returns it to the rest position.
            actTransform.DOAnchorPos(actTransform.anchoredPosition + new Vector2(-translationAmount, 0), animationTime * 0.1f).SetEase(Ease.OutQuad);

    }
}
