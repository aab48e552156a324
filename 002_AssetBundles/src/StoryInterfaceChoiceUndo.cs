/*
 * Drives the undo button in the story interface. Awake caches the RectTransform, its starting
 * anchored position and the CanvasGroup; the other methods rely on these. ShowButton and
 * HideButton set the isButtonShown flag, which SetTransparency reads when deciding whether to
 * reactivate the button. Clicks send the undo event through EventDispatcher only while the group
 * is visible enough.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryInterfaceChoiceUndo : MonoBehaviour
{
   public const string onStoryInterfaceButtonUndoClick = "OnStoryInterfaceButtonUndoClick";

   public TextMeshProUGUI textCount;
   public GameObject      buttonAction;
   public GameObject      imageSign;

   private Vector2      anchoredPositionDefault;
   private CanvasGroup  group;
   private int          number = -1;
   private RectTransform rectTransform;
   private bool         isButtonShown;
   private float        alphaRequested = 1f;

   public void SetTransparency(float transparency)
   {
      // Inverts the input, so a transparency of 0.25 gives an alpha of 0.75.
      alphaRequested = 1f - transparency;
      group.alpha = alphaRequested;
      if (Account.Instance2.WinCount == 1)
      {
         group.alpha = 0f;
      }

      // A near-zero alpha counts as hidden. Any other alpha reactivates the button only if
      // ShowButton was the last of ShowButton and HideButton to be called.
      if (group.alpha <= 0.001f)
      {
         if (buttonAction.activeSelf)
         {
            buttonAction.SetActive(false);
         }
      }
      else
      {
         if (isButtonShown)
         {
            if (!buttonAction.activeSelf)
            {
               buttonAction.SetActive(true);
            }
         }
      }
   }

   public void SetText(int count, bool current)
   {
      // number starts at -1, so the first call with a non-negative count always updates. Repeating
      // the same count does nothing.
      if (number != count)
      {
         number = count;
         textCount.SetText(number + "", true);
         textCount.text = number + "";
         // SetText(0, false) hides the sign, while SetText(0, true) keeps it.
         if (number == 0 && !current)
         {
            imageSign.SetActive(false);
         }
         else
         {
            imageSign.SetActive(true);
         }
      }
   }

   public void OffsetVertical(float offset, float scale)
   {
      // Resets to the position cached in Awake before moving, so repeated calls don't add up. An
      // offset of 10 with a scale of 2 moves it 20 on y from the default position.
      LayoutHelper.SetPosition(rectTransform, (int)anchoredPositionDefault.x, (int)anchoredPositionDefault.y);
      LayoutHelper.MoveBy(rectTransform, 0f, offset * scale);
   }

   public void ShowButton()
   {
      if (!buttonAction.activeSelf)
      {
         buttonAction.SetActive(true);
      }

      isButtonShown = true;
   }

   private void Start()
   {
   }

   private void Update()
   {
      // Sets alpha every frame from WinCount and the last requested transparency.
      if (Account.Instance2.WinCount == 1)
      {
         group.alpha = 0;
      }
      else
      {
         group.alpha = alphaRequested;
      }
   }

   public void HideButton()
   {
      if (buttonAction.activeSelf)
      {
         buttonAction.SetActive(false);
      }

      isButtonShown = false;
   }

   private void Awake()
   {
      rectTransform = gameObject.GetComponent<RectTransform>();
      anchoredPositionDefault = rectTransform.anchoredPosition;
      group = gameObject.GetComponent<CanvasGroup>();
   }

   public void OnButtonActionClick()
   {
      // Clicks are ignored while alpha is 0.1 or lower.
      if (group.alpha > 0.1f)
      {
         EventDispatcher.Instance.Dispatch(onStoryInterfaceButtonUndoClick, 0f);
      }
   }
}
