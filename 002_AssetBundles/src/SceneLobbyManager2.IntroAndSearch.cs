/*
 * Runs the lobby's timed coroutines: the staged intro that animates the extras buttons and then
 * logs balance-range analytics, the delayed pulse of the search icon, a short eased scroll of a
 * row, a wait for the moment a pending search query can be applied, and the animated opening and
 * closing of the search panel. Each routine clears its own coroutine field (idleCoroutine,
 * searchCoroutine, scrollCoroutine, fadeCoroutine) when it finishes. Callers can read those fields
 * to tell whether a routine is still running. All timing uses unscaled or realtime clocks, or
 * steps capped at FrameInterval, so one long frame cannot make an animation jump.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Staged lobby intro with pauses of 0.2, 0.1, 1, 0.25 and 2 seconds, so the analytics block
    /// runs about 3.55 seconds after the coroutine starts. Exceptions from the selector setup and
    /// from analytics are logged and swallowed, so the visual steps still run.
    /// </summary>
    private IEnumerator EmptyCoroutineEnumerator()
    {
        try
        {
            LobbyTopMatchSelectorManager.InitializeInstance();
            if (LobbyTopMatchSelectorManager.InstanceInitialized())
            {
                LobbyTopMatchSelectorManager.UnlockThemeChange();
                if (!LobbyTopMatchSelectorManager.Instance.IsAvatarPrefsDataInitialized())
                    LobbyTopMatchSelectorManager.Instance.UpdatePlayerPrefsWithAvatarData(false);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        yield return new WaitForSeconds(0.2f);

        if (extrasParent.activeSelf)
        {
            // The layout group sets its children's positions, so it is turned off first to let
            // AnimationTranslation move the buttons without being overridden.
            extrasParent.GetComponent<HorizontalLayoutGroup>().enabled = false;
            if (cardsVolSaleButton.activeSelf)
            {
                cardsVolSaleButton.GetComponent<AnimationTranslation>().ResetAnchoredPositionOriginalX();
                cardsVolSaleButton.GetComponent<AnimationTranslation>().enabled = true;
            }
            if (passesButton.activeSelf)
            {
                passesButton.GetComponent<AnimationTranslation>().ResetAnchoredPositionOriginalX();
                passesButton.GetComponent<AnimationTranslation>().enabled = true;
            }
            // Unlike the other two buttons, this one may be null or lack the animation component,
            // so both are checked.
            if (skinShopButton != null && skinShopButton.activeSelf && skinShopButton.GetComponent<AnimationTranslation>() != null)
            {
                skinShopButton.GetComponent<AnimationTranslation>().ResetAnchoredPositionOriginalX();
                skinShopButton.GetComponent<AnimationTranslation>().enabled = true;
            }
        }
        heartsParticles.Stop();
        yield return new WaitForSeconds(0.1f);

        CommonUserInterface.Instance.HideConnectingAnimation();
        yield return new WaitForSeconds(1f);

        disclaimerImpers.gameObject.SetActive(false);
        PreInitializeThumbnailsPart1();
        yield return new WaitForSeconds(0.25f);

        if (returnedFromCompletedStoryChapter)
        {
            OpenFocusItem(anthologyPreview2);
            returnedFromCompletedStoryChapter = false;
        }
        scrollView2Controller.StartFiltersAnimation();
        // After an anthology update, the filter goes back to shuffleUse unless a focused item is
        // open and no longer displayed. Example: filterState is openFocusItem with index 4, and 4
        // is not in displayedAnthologyIds, so the popup flag and state are kept; with any other
        // filterState they are always reset.
        if (anthologyUpdated)
        {
            anthologyUpdated = false;
            try
            {
                bool focusedMissing = false;
                if (filterState == ItemUseAction.openFocusItem && focusedAnthologyIndex2 >= 0)
                    focusedMissing = !displayedAnthologyIds.Contains(focusedAnthologyIndex2);
                if (!focusedMissing)
                {
                    blockingPopupOpen = false;
                    filterState = ItemUseAction.shuffleUse;
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
        }
        // IntroSequence runs on its own, and the 2 second wait lets it play before the logo layers
        // are hidden.
        StartCoroutine(IntroSequence());
        yield return new WaitForSeconds(2f);

        logoBackgroundNew.gameObject.SetActive(false);
        logoBackgroundMask.gameObject.SetActive(false);
        try
        {
            var account = Account.Instance2;
            // Every event below carries this payer/free label, chosen only by whether LoginStreak
            // equals 1.
            string economy = account.LoginStreak == 1
                ? TelemetryEventCode.ecnmyPayer.ToString()
                : TelemetryEventCode.ecnmyFree.ToString();

            var score = account.CurrentScore.Value();
            string engAmt = ClientEventCode.engAmt.ToString();
            // Each balance is logged under the first bucket it fits, and values above the top
            // bucket log nothing. Example: a score of 7 logs under10, and a score of 800 logs no
            // event.
            if (score <= 3)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, engAmt, AnalyticsEventId.under3.ToString(), false, false);
            else if (score <= 10)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, engAmt, AnalyticsEventId.under10.ToString(), false, false);
            else if (score <= 100)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, engAmt, AnalyticsEventId.under100.ToString(), false, false);
            else if (score <= 500)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, engAmt, AnalyticsEventId.under500.ToString(), false, false);

            var best = account.BestScore.Value();
            string hardAmt = ClientEventCode.hardAmt.ToString();
            // Buckets here start at under100. A best score of 250 logs under500, and one above
            // 100000 logs nothing.
            if (best <= 100)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under100.ToString(), false, false);
            else if (best <= 500)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under500.ToString(), false, false);
            else if (best <= 1000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under1000.ToString(), false, false);
            else if (best <= 5000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under5000.ToString(), false, false);
            else if (best <= 10000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under10000.ToString(), false, false);
            else if (best <= 100000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, hardAmt, AnalyticsEventId.under100000.ToString(), false, false);

            var gems = account.Gems.Value();
            string sp0Amt = ClientEventCode.sp0Amt.ToString();
            // Gems, coins and tokens share the same three buckets, so a value above 10000 sends no
            // event.
            if (gems <= 1000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp0Amt, AnalyticsEventId.under1000.ToString(), false, false);
            else if (gems <= 5000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp0Amt, AnalyticsEventId.under5000.ToString(), false, false);
            else if (gems <= 10000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp0Amt, AnalyticsEventId.under10000.ToString(), false, false);

            var coins = account.Coins.Value();
            string sp1Amt = ClientEventCode.sp1Amt.ToString();
            if (coins <= 1000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp1Amt, AnalyticsEventId.under1000.ToString(), false, false);
            else if (coins <= 5000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp1Amt, AnalyticsEventId.under5000.ToString(), false, false);
            else if (coins <= 10000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp1Amt, AnalyticsEventId.under10000.ToString(), false, false);

            var tokens = account.Tokens.Value();
            string sp2Amt = ClientEventCode.sp2Amt.ToString();
            if (tokens <= 1000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp2Amt, AnalyticsEventId.under1000.ToString(), false, false);
            else if (tokens <= 5000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp2Amt, AnalyticsEventId.under5000.ToString(), false, false);
            else if (tokens <= 10000)
                FirebaseAnalyticsManager.Instance.LogEvent(false, economy, sp2Amt, AnalyticsEventId.under10000.ToString(), false, false);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
    /// <summary>
    /// Animates the extra content's height between heightbefor (searchFadeTimer clamped into range)
    /// and heightmax (cached item height), opening when ON is true and closing otherwise. It
    /// focuses the search bar only once an opening has completed.
    /// </summary>
    private IEnumerator IdleCoroutineState(bool ON,bool focusField)
    {
        var imersField = this.GetExtraFixedContent();
        if(imersField==null || this.lobbySearchBar == null)
        {
            idleCoroutine = null;
            yield break;
        }
        CacheItemHeight(imersField);
        float heightmax = cachedItemHeight;
        float heightbefor = Mathf.Clamp(searchFadeTimer, 0f, heightmax);
        // When the range is zero or negative there is nothing to animate, so visibility is set at
        // once. This also keeps the division in the duration formula away from zero.
        if (heightmax-heightbefor <= 0)
        {
            SetLobbyPanelsVisible(ON);
            idleCoroutine = null;
            if(ON && focusField)
                FocusLobbySearchBar();
            yield break;
        }
        var targetVal = heightbefor;
        // The start value follows the current height only when both objects are visible. Otherwise
        // the animation starts from the closed height.
        if (imersField.gameObject.activeSelf&&lobbySearchBar.gameObject.activeSelf)
        {
            targetVal = Mathf.Clamp( imersField.sizeDelta.y , heightbefor,heightmax);
        }
        if(!ON)
             SetExtraContentHeight(0);
        var targetAlpha = heightbefor;
        if(ON)
        {
            targetAlpha = heightmax;
            SetExtraContentHeight(heightmax);
            UpdateScrollViewPosition(imersField,  targetVal, heightbefor,heightmax);
            if(!imersField.gameObject.activeSelf)
                imersField.gameObject.SetActive(true);
           
            if(!lobbySearchBar.gameObject.activeSelf)
                lobbySearchBar.gameObject.SetActive(true);    
            
        }
        // Duration is 0.25 s scaled by the share of the range still to travel. Example:
        // heightbefor 0, heightmax 120, current height 60, opening: 0.25 * 60 / 120 = 0.125 s.
        var duration = 0.25f * Mathf.Abs(targetAlpha - targetVal)/(heightmax-heightbefor);
        var time = 0f ;
        while (time < duration)
        {
            // Each step is capped at FrameInterval, so a frame hitch slows the animation instead
            // of skipping ahead.
            time += Mathf.Min(Time.unscaledDeltaTime,FrameInterval);
            var fraction = Mathf.Clamp01(time / duration);
            var smoothFract = fraction * fraction * (3f - 2f 
            * fraction);
            UpdateScrollViewPosition(imersField,Mathf.Lerp(targetVal,targetAlpha, smoothFract),heightbefor,heightmax);
            yield return null;
        }
       // Sets the exact end value, because the loop's last eased step may stop short of it.
       UpdateScrollViewPosition(imersField,targetAlpha, heightbefor,heightmax);
       SetExtraContentHeight(-1);
        // Panels are hidden only after the closing animation, so they stay on screen while
        // shrinking.
        if(!ON) 
            SetLobbyPanelsVisible(false);
        idleCoroutine = null;
        if(ON && focusField)
            FocusLobbySearchBar();
        yield break;   
    }
    /// <summary>
    /// Waits until the logo mask's slide has finished, plus half a second of realtime, before
    /// pulsing the search icon. Example: delayAtStart 0.3 and animationTime 0.8 give 1.1, which
    /// rises to 1.55 while the loading environment is alive, for a 2.05 s wait.
    /// </summary>
    private IEnumerator SearchBarPulseRoutine()
    {
        float delay = 0f;
        try
        {
            if (logoBackgroundMask != null)
            {
                var translation = logoBackgroundMask.GetComponent<AnimationTranslation>();
                if (translation != null)
                    delay = translation.delayAtStart + translation.animationTime;
            }
            if (LoadingEnvironmentManager.IsAlive())
                delay = Mathf.Max(delay, 1.55f);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        yield return new WaitForSecondsRealtime(delay + 0.5f);
        // Cleared before the pulse, so a new pulse can be scheduled even when the bar is inactive
        // and this one is skipped.
        searchCoroutine = null;
        if (lobbySearchBar != null && lobbySearchBar.gameObject.activeInHierarchy)
        {
            lobbySearchBar.PulseIcon();
        }
    }
    /// <summary>
    /// Eases the content to _targetY over 0.25 s. It gives way to the user by stopping as soon as
    /// the content has moved more than 0.5 units from the last position this routine set.
    /// </summary>
    private IEnumerator ScrollRowRoutine(RectTransform _content, ScrollRect _scroll, float _targetY)
    {
        var startY = _content.anchoredPosition.y;
        var lastY = startY;
        var elapsed = 0f;
        while (elapsed < 0.25f)
        {
            if (_content == null || _scroll == null)
            {
                scrollCoroutine = null;
                yield break;
            }
            if (Mathf.Abs(_content.anchoredPosition.y - lastY) > 0.5f)
            {
                scrollCoroutine = null;
                yield break;
            }
            elapsed += Mathf.Min(Time.unscaledDeltaTime, FrameInterval);
            var smoothFract = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(elapsed / 0.25f));
            // Zeroing velocity every frame stops the ScrollRect's inertia from pushing against the
            // scripted position.
            _scroll.velocity = Vector2.zero;
            lastY = Mathf.Lerp(startY, _targetY, smoothFract);
            _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, lastY);
            yield return null;
        }
        // The final snap is applied only if nothing moved the content during the last frame, so a
        // drag that starts right at the end is not overridden.
        if (_content != null && Mathf.Abs(_content.anchoredPosition.y - lastY) <= 0.5f)
        {
            _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, _targetY);
        }
        scrollCoroutine = null;
    }
    /// <summary>
    /// Holds a pending search query until the lobby has finished loading, is active, and has no
    /// focus item or chapter-return state in the way.
    /// </summary>
    private IEnumerator SearchBarWaitRoutine()
    {
        while(lobbyIsLoading||lobbyIsActive==false|| returnedFromCompletedStoryChapter || IsFocusOpen())
        {
            yield return null;
        }
        var counter = 0;
        // Gives the search bar at most ScrollMaxSteps frames to become active in the hierarchy.
        // After that limit the query is still applied.
        while(lobbySearchBar!=null && lobbySearchBar.gameObject.activeInHierarchy ==false && counter<ScrollMaxSteps)
        {
            counter++;
            yield return null;
        }
        // One extra frame lets the newly activated bar finish its setup before the query is
        // applied.
        yield return null;
        fadeCoroutine =null;
        TryApplyPendingSearchQuery();
        
    }
}
