/*
 * Drives the lounge screen from per-frame input handling and a set of short coroutines. Update
 * acts only when the lounge is on top of the screen stack, nothing is busy and popups have the
 * green light. It then forwards swipe browsing to the active extended choice and turns clicks or
 * taps outside the shop button into dismissal input. TryPurchaseLook routes a chosen look to an
 * unlock popup, direct selection, a price refresh, a dual-payment popup or a character unlock, and
 * LookPurchaseRoutine and AutoBuyRoutine re-enter that flow after a short delay. CloseLounge3
 * restores the blur, image-effect and TransitionEffects state held while the lounge was open.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using DG.Tweening;
using System;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public partial class SceneLoungeManager : MonoBehaviour
{
  private void Update()
  {
    // All three gates must pass, so input is ignored while another screen is on top, during busy
    // transitions, or while the popup semaphore is held.
    if(ScreenStack.PeekScreen() != UiScreenId.screenLounge || isBusy || !SemaphoreManager.GreenLight(UiResetScope.popups))
    {
      return;
    }

    if(null != activeChoiceExtended)
    {
      activeChoiceExtended.UpdateSwipeToBrowse();

      // Records the frame whose release the swipe consumed, so the check below ignores that
      // release as a tap: a swipe ending on frame 100 blocks dismissal on frames 100 and 101, and
      // taps count again from 102.
      if(ChoiceExtendedManager.SwipeConsumedRelease())
      {
        lastSwipeFrame = Time.frameCount;
      }
    }

    // This extra frame of delay for mouse position evaluation helps input separation
    // because quick drag gestures may be evaluated correctly on device but not in the editor, for example.
    if(Time.frameCount <= lastSwipeFrame + 1)
    {
      return;
    }

    // Either mouse button release counts; the mouse path passes true and the touch path passes
    // false, so OnLoungeDismissInput can tell the input sources apart.
    if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
    {
      if(IsPointOverShopButton(Input.mousePosition))
      {
        return;
      }

      UpdateLoungeHeaderByHolding(GameUtils.GetMousePositionNormalized().y, true);
    }
    else if(GameUtils.AnyTouchBegan())
    {
      Vector2 touch = GameUtils.GetTouchPointNormalized();
      // The touch point is normalized, so it is scaled back to pixels for the shop-button test,
      // e.g. (0.5, 0.2) on a 1080x1920 screen becomes (540, 384).
      if(IsPointOverShopButton(new Vector2(touch.x * Screen.width, touch.y * Screen.height)))
      {
        return;
      }

      UpdateLoungeHeaderByHolding(touch.y, false);
    }
  }

  /// <summary>
  /// Clears the handle after stopping, so later null checks of delayedRoutine do not treat a
  /// stopped routine as still running.
  /// </summary>
  private void StopPendingCoroutine()
  {
    if(null != delayedRoutine)
    {
      StopCoroutine(delayedRoutine);
      delayedRoutine = null;
    }
  }

  /// <summary>
  /// Disables the alpha animation before setting alpha to 1, so the animation cannot override the
  /// reset on later frames; a target missing either component is only partly reset.
  /// </summary>
  private void ResetCanvasAlpha(GameObject target)
  {
    if(null == target)
    {
      return;
    }

    AnimationCanvasGroupAlphaClone alphaAnimation = target.GetComponent<AnimationCanvasGroupAlphaClone>();
    if(null != alphaAnimation)
    {
      alphaAnimation.enabled = false;
    }

    CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
    if(null != canvasGroup)
    {
      canvasGroup.alpha = 1.0f;
    }
  }

  /// <summary>
  /// Waits one second, then re-checks the tutorial flag, the top screen, open popups and the busy
  /// state, because any of them may change during the wait.
  /// </summary>
  private System.Collections.IEnumerator StartTutorialCheck()
  {
    yield return new WaitForSeconds(1.0f);

    if(Account.Instance2.IsStoryFlagSet(loungeTutorialStepIndex))
    {
      yield break;
    }

    if(ScreenStack.PeekScreen() != UiScreenId.screenLounge ||
      (CommonUserInterface.Instance.AnyGenericPopupIsActive()))
    {
      yield break;
    }

    if(isBusy || !SemaphoreManager.GreenLight(UiResetScope.popups))
    {
      yield break;
    }

    // The flag is set before the popup is shown, so the lounge tutorial appears only once.
    Account.Instance2.AddToBucket(loungeTutorialStepIndex);
    CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("tutortitle"), LocalizationManager2.Instance.GetLocalizedText("loungetutorbody"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupSignInQuestion, 0.0f, 28);
  }

  /// <summary>
  /// Waits three end-of-frame points before hiding, then fades out, dispatches the close-button
  /// event and releases memory and unused assets.
  /// </summary>
  private System.Collections.IEnumerator HideLoungeRoutine()
  {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();

    Hide();
    CommonUserInterface.Instance.GetFader().FadeOut(null);
    EventDispatcher.Instance.Dispatch("OnNeedToActivateFocusItemCloseButton", 0.0f);
    System.GC.Collect();
    Resources.UnloadUnusedAssets();
  }

  /// <summary>
  /// Fades linearly from the current alpha to 0: starting at 0.8 with a 0.5 s fade, alpha is 0.4 at
  /// 0.25 s. A zero or negative fade time skips the loop and snaps to 0. The group is then
  /// deactivated, its entrance animation re-enabled for the next show, and hideCoroutine cleared.
  /// </summary>
  private System.Collections.IEnumerator FadeCanvasRoutine(float _fadeTime, UnityEngine.CanvasGroup _canvasGroup, AnimationCanvasGroupAlpha _entranceAnimation)
  {
    float beginAlpha = _canvasGroup.alpha;
    float currentTime = 0.0f;
    while(currentTime < _fadeTime)
    {
      currentTime += Time.deltaTime;
      _canvasGroup.alpha = Mathf.Lerp(beginAlpha, 0.0f, Mathf.Clamp01(currentTime / _fadeTime));
      yield return null;
    }
    _canvasGroup.alpha = 0.0f;
    _canvasGroup.gameObject.SetActive(false);

    if(null != _entranceAnimation)
    {
      _entranceAnimation.enabled = true;
    }

    hideCoroutine = null;
  }

  private System.Collections.IEnumerator LoungeExtraIterator()
  {
    yield return new WaitForEndOfFrame();

    UpdateLoungeLayout();
  }

  /// <summary>
  /// Fills the three currency placeholders, and appends a balance line only when the card-count
  /// summary is non-empty; both {tk} and {sp} are replaced because either fallback text may be the
  /// one used.
  /// </summary>
  public static void ShowLoungeTreasuresPopup()
  {
    string body = GetLocalizedOrFallback("loungetreasuresbody", "specialcurrencyblocktitle");
    body = body.Replace("{sp0}", FormatCurrencyAmount(0));
    body = body.Replace("{sp1}", FormatCurrencyAmount(1));
    body = body.Replace("{sp2}", FormatCurrencyAmount(2));

    string activeBalance = BuildCardCountSummary();
    if(activeBalance.Length > 0)
    {
      string balanceString = GetLocalizedOrFallback("loungetokensyouhave", "loungetreasuresyouhave");
      body = body + "\n\n" + balanceString.Replace("{tk}", activeBalance).Replace("{sp}", activeBalance);
    }

    CommonUserInterface.Instance.ShowGenericPopup(GetLocalizedOrFallback("loungetreasurestitle", "specialcurrencyblocktitle"), body, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0.0f, 28);
  }

  /// <summary>
  /// Suspends the lounge before opening the purchase view for lastLookKey.
  /// </summary>
  public void PurchaseLookProduct()
  {
    SuspendLoungeForPurchasing();
    CommonUserInterface.Instance.GetPurchasingViewManager().ShowAndPurchaseProduct(lastLookKey, true);
  }

  private void ShowSkinNotEnoughPopup(CurrencyType currency)
  {
    string body = GetLocalizedOrFallback("loungeskinnotenough", "specialcurrencyoptionnotenough");
    int balance = GetCurrencyCounter(currency).Value();
    // A negative balance skips the balance line, and so does balance text that is empty or ends in
    // "_not_found".
    if(balance >= 0)
    {
      string balanceString = LocalizationManager2.Instance.GetLocalizedText("loungetreasuresyouhave");
      if(balanceString != null && balanceString.Length > 0 && !balanceString.EndsWith("_not_found"))
      {
        body = body + "\n\n<align=\"center\">" + balanceString.Replace("{sp}", FormatCurrencyAmount(balance)) + "</align>";
      }
    }

    CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), body, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
  }

  /// <summary>
  /// Initializes, then polls up to six times at half-second intervals, about 3.5 s at most with the
  /// first wait. The connecting animation is hidden and settings are shown whether or not
  /// initialization succeeded.
  /// </summary>
  private IEnumerator FacebookInitRoutine()
  {
    CommonUserInterface.Instance.ShowConnectingAnimation(96);

    yield return new WaitForSeconds(0.5f);

    FacebookManager.Instance.InitializeFacebookManager();

    for(int attempt = 0; attempt < 6; attempt++)
    {
      if(FacebookManager.Instance.IsFacebookManagerInitialized())
      {
        break;
      }
      yield return new WaitForSeconds(0.5f);
    }

    CommonUserInterface.Instance.HideConnectingAnimation();
    CommonUserInterface.Instance.ShowSettings(false, defaultHeader.enablePostEffects, false);
  }

  public void OnLoungeLookTitleClick()
  {
    OpenViewedChoiceCard();
  }

  /// <summary>
  /// Checks run in a fixed order and each branch returns, so earlier cases take priority over later
  /// ones.
  /// </summary>
  private void TryPurchaseLook(int lookIndex)
  {
    SessionState look = catalog.lookOptions[lookIndex];

    if(look.TargetSlot < 1)
    {
      GameUtils.LogDebugIfEnabled("inkr" + look.PrimaryLabel);
      return;
    }

    // && binds tighter than ||, so a ready look blocks the purchase even with no Mode set; IsReady
    // is cleared before the popup is shown.
    if(look.IsReady || look.Mode != null && look.Mode.IsActiveAt(Account.Instance2.GetCurrentServerTime()))
    {
      look.IsReady = false;
      ShowSpecialCurrencyPopup("There needs to be one active AppManager script on a GameObject in your scene.");
      return;
    }

    // Looks in specialCurrency0 always go to the unlock popup with the purchase marked pending.
    if(look.Category == CurrencyType.specialCurrency0)
    {
      isPendingPurchase = true;
      isChoiceLocked = true;
      PurchaseLoungeSkin(lookIndex);
      return;
    }

    // An unlocked skin whose Total story is unlocked is selected directly, unless an auto-buy or
    // confirm is waiting for this same slot.
    if(IsSkinUnlocked(look) && look.Total >= 0 && Account.Instance2.IsStoryUnlocked(look.Total))
    {
      if((awaitingAutoBuy == false && awaitingPurchaseConfirm == false) || pendingAssetIndex != look.TargetSlot)
      {
        isPendingPurchase = true;
        BeginLookSelection(lookIndex);
        return;
      }
    }

    // When RefreshItemPrice returns true, the lounge closes instead of continuing the purchase.
    if(RefreshItemPrice(look))
    {
      CloseLoungeWithFade();
      return;
    }

    if(look.Cursor < 0)
    {
      GameUtils.LogDebugIfEnabled("</i>" + look.PrimaryLabel);
      ShowSpecialCurrencyPopup("OnStoryInterfaceHeaderHideComplete");
      return;
    }

    if(IsSkinUnlocked(look))
    {
      // A pending auto-buy or confirm for this slot opens the unlock popup with isPendingPurchase
      // false.
      if(awaitingAutoBuy || awaitingPurchaseConfirm)
      {
        if(pendingAssetIndex == look.TargetSlot)
        {
          isPendingPurchase = false;
          isChoiceLocked = true;
          PurchaseLoungeSkin(lookIndex);
          return;
        }
      }

      if(look.Total >= 0 && Account.Instance2.IsStoryUnlocked(look.Total))
      {
        isPendingPurchase = true;
        BeginLookSelection(lookIndex);
        return;
      }

      // Returns early so a second generic popup is not stacked over an open one.
      if(CommonUserInterface.Instance.AnyGenericPopupIsActive())
      {
        return;
      }

      string nameNeeded = GetShopPriceText(look);

      // An empty shop price text skips the dual-payment popup and requests the unlock directly.
      if(nameNeeded.Length == 0)
      {
        GameUtils.LogDebugIfEnabled("our" + look.PrimaryLabel);
        RequestCharacterUnlock(lookIndex);
        return;
      }

      // Stores the index for the dual-payment button callbacks to use.
      pendingLookIndex = lookIndex;

      string dualPaymentOptionNotEnoughString = GetLocalizedOrFallback("YourStory/FlagCloth", "colcds");
      string dualPaymentCloseString = GetLocalizedOrFallback("00", ",");
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtonsAndCloseOverride(dualPaymentOptionNotEnoughString, dualPaymentCloseString, look.Cursor.ToString() + "blur" + GetCurrencyLabel(look.Category), nameNeeded + "" + AppConfig.Asset5EmojiIndex0, OnLoungeDualPaymentCurrencyClick, OnLoungeDualPaymentIapClick, OnLoungeDualPaymentCloseClick, UiScreenId.popupAskToVisitWebsite, 840.0f, -56);
      return;
    }

    RequestCharacterUnlock(lookIndex);
  }

  public void CloseLounge3()
  {
    SetPendingLookKey(null);
    HideExtraNotification();
    StopNameAnimationAndReset();

    if(null != loungeExtra) loungeExtra.SetActive(false);

    if(null != loungeHeaderBlur)
    {
      loungeHeaderBlur.enabled = true;
    }

    CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, true);

    if(null != imageEffects)
    {
      imageEffects.ShowAllEffectsWithTag("max");
      imageEffects.HideAllEffectsWithTag("cmetaotm");
    }

    if(null != activeChoiceExtended)
    {
      Destroy(activeChoiceExtended.gameObject);
      activeChoiceExtended = null;
    }

    // Restores only when TransitionEffects still holds defaultHeader, so a header set elsewhere in
    // the meantime is kept.
    if(TransitionEffects.DefaultsAsset == defaultHeader)
    {
      TransitionEffects.DefaultsAsset = pendingHeader;
      TransitionEffects.ChoiceEffectName = savedAnimationKey;
      TransitionEffects.AcknowledgeEffectName = savedAnimationName;
    }

    pendingHeader = null;
    savedAnimationKey = "〉";
    savedAnimationName = "adb";

    headerHidden = true;
    contentHidden = true;
    effectsHidden = true;
    // Content is re-enabled before the object is deactivated, so the next opening starts with
    // content visible.
    content.SetActive(true);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Copies the first entry into empty or null slots: ["a", "", null, "b"] becomes ["a", "a", "a",
  /// "b"]. Nothing changes if the first entry is empty.
  /// </summary>
  void FillEmptyWithFirst(string[] itemList)
  {
    if(itemList == null || itemList.Length == 0)
    {
      return;
    }

    string delayString = itemList[0];
    if(delayString == null || delayString.Length == 0)
    {
      return;
    }

    for(int i = 1; i < itemList.Length; i++)
    {
      if(itemList[i] == null || itemList[i].Length == 0)
      {
        itemList[i] = delayString;
      }
    }
  }

  private IEnumerator DelayedActionIterator(float _delay, string _stringKey)
  {
    yield return new WaitForSeconds(_delay);
    // Clears the handle as soon as the wait ends, before the screen check, so StopPendingCoroutine
    // never stops a finished routine.
    delayedRoutine = null;

    if(ScreenStack.PeekScreen() != UiScreenId.screenLounge)
    {
      yield break;
    }

    ShowExtraNotification(_stringKey);
  }

  private IEnumerator ResetAndRefreshRoutine()
  {
    yield return new WaitForSeconds(ThreeQuarterDelay);
    // Clears pendingCoroutine once the wait is over, before the panel animation plays.
    pendingCoroutine = null;

    PlayExtraPanelAnimation();
  }

  private IEnumerator AutoBuyRoutine()
  {
    yield return new WaitForEndOfFrame();
    yield return new WaitForSeconds(0.1f);

    // Re-checks every condition after the delay, because the state may change during the wait, and
    // bounds-checks premiumChoiceIndex against the catalog.
    if(awaitingAutoBuy && !isBusy && catalog != null && premiumChoiceIndex >= 0 && premiumChoiceIndex < catalog.lookOptions.Count)
    {
      isPendingPurchase = true;
      BeginLookSelection(premiumChoiceIndex);
    }
  }

  private IEnumerator LookPurchaseRoutine(int _lookIndex)
  {
    yield return new WaitForEndOfFrame();
    yield return new WaitForSeconds(0.1f);

    if(isBusy || catalog == null || _lookIndex < 0 || _lookIndex >= catalog.lookOptions.Count)
    {
      yield break;
    }

    if(!IsLookUnlockable(catalog.lookOptions[_lookIndex]))
    {
      yield break;
    }

    if(ScreenStack.PeekScreen() != UiScreenId.screenLounge)
    {
      yield break;
    }

    // A locked choice on an unlocked skin clears the lock and goes through TryPurchaseLoungeLook;
    // every other case goes to PurchaseLoungeSkin.
    if(isChoiceLocked && IsSkinUnlocked(catalog.lookOptions[_lookIndex]))
    {
      isChoiceLocked = false;
      TryPurchaseLoungeLook(_lookIndex);
    }
    else
    {
      PurchaseLoungeSkin(_lookIndex);
    }
  }

  /// <summary>
  /// Suspends for purchasing only while the lounge is the top screen.
  /// </summary>
  private void RefreshIfInLounge()
  {
    if(ScreenStack.PeekScreen() != UiScreenId.screenLounge)
    {
      return;
    }

    SuspendLoungeForPurchasing();
  }
}
