/*
 * Runs a text-entry popup: Show stores a mode flag, activates the object, fades its CanvasGroup
 * in, clears the entry text, picks a localized title and focuses the field after a delay. When
 * editing ends normally, the entered text is dispatched through EventDispatcher under the end-edit
 * event name. A cancelled edit or the close button instead dispatches the cancel event with 0f.
 * Both paths deactivate the field and ask AnimatedPopupManager to hide the popup, while GetFlag
 * lets listeners see which mode was shown.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupProfileUIDInput : MonoBehaviour
{
    public const string onPopupProfileUIDInputEndEdit = "OnPopupProfileUIDInputEndEdit";
    public const string onPopupProfileUIDInputCancel = "OnPopupProfileUIDInputCancel";
    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public AnimatedPopupManager animatedPopupManager;

    //-------------------------------------------------------

    private CanvasGroup mCanvasGroup;
    /// <summary>
    /// Chooses the title in Show: 0, 1 and 2 each have their own key, and any other value, such as
    /// 3 or -1, takes the final else branch.
    /// </summary>
    private int mFlag;

    //-------------------------------------------------------

    public int GetFlag()
    {
        return mFlag;
    }

    public void Show(int flag)
    {
        mFlag = flag;
        gameObject.SetActive(true);
        DOTweenUI();
        textInput.SetText("", true);
        if (mFlag == 0)
        {
            textTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("socialrequestsearchuid"),
                true);
            textTitle.text = LocalizationManager2.Instance.GetLocalizedText("socialrequestsearchuid");
        }
        else if (mFlag == 1)
        {
            textTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("sendcardbyuserid"),
                true);
            textTitle.text = LocalizationManager2.Instance.GetLocalizedText("sendcardbyuserid");
        }
        else if (mFlag == 2)
        {
            textTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("socialrequestsearchnick"),
                true);
            textTitle.text = LocalizationManager2.Instance.GetLocalizedText("socialrequestsearchnick");
        }
        else
        {
            textTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("sendcardbynick"),
                true);
            textTitle.text = LocalizationManager2.Instance.GetLocalizedText("sendcardbynick");
        }

        // The coroutine starts only after SetActive(true) above, because Unity cannot start
        // coroutines on an inactive object.
        StartCoroutine(SetInputFocus());
    }

    //--------------------------------------------------------

    IEnumerator SetInputFocus()
    {
        inputField.Select();
        // The field is selected at once but activated only after 0.5 seconds, the same length as
        // the fade.
        yield return new WaitForSeconds(0.5f);
        inputField.ActivateInputField();
    }

    public void OnCloseClick()
    {
        inputField.DeactivateInputField();
        EventDispatcher.Instance.Dispatch(onPopupProfileUIDInputCancel, 0f);
        animatedPopupManager.Hide();
    }

    public void OnEndEdit()
    {
        // wasCanceled is set when the edit ends by cancelling, so that case sends the cancel event
        // instead of the text.
        if (!inputField.wasCanceled)
        {
            inputField.DeactivateInputField();
            EventDispatcher.Instance.Dispatch(onPopupProfileUIDInputEndEdit, textInput.text);
            animatedPopupManager.Hide();
        }
        else
        {
            OnCloseClick();
        }
    }

    private void DOTweenUI()
    {
        if (null != mCanvasGroup)
        {
            // The fade runs from the current alpha, which Awake sets to 0, up to 1.
            mCanvasGroup.DOFade(1f, 0.5f);
        }
    }

    private void Awake()
    {
        mCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null != mCanvasGroup)
        {
            mCanvasGroup.alpha = 0f;
        }
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        // This runs on every activation, so a reopened popup starts with an empty label.
        DOTweenUI();
        textInput.SetText("", true);
        textInput.text = "";
        inputField.text = "";
    }

    public void DisappearAnimation()
    {
        if (null != mCanvasGroup)
        {
            mCanvasGroup.DOFade(0f, 0.5f);
        }
    }

    private void OnDestroy()
    {
        if (null != mCanvasGroup)
        {
            // Kills any running fade on the group so it stops before the object is gone.
            mCanvasGroup.DOKill();
        }
    }
}
