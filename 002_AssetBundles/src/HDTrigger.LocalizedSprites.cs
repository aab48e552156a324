/*
 * Walks every Image, Toggle, Button and SpriteRenderer found under this object and checks each
 * sprite's name with a substring test or a LanguageManager check. For each sprite that passes, it
 * builds a Resources path from part of that name, a fixed fragment and the passed value, and swaps
 * in the sprite loaded from that path. If the first path loads nothing, a second LanguageManager
 * check may allow one alternate path. A sprite is replaced only when a load succeeds, so names
 * with no variant keep their current art. Replaced Image sprites can be set to native size and,
 * when an HDTriggerPostProcess records a large rect, rescaled by width or height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class HDTrigger : MonoBehaviour {

    /// <summary>
    /// The passes run in a fixed order: images, then toggles, then buttons, then sprite renderers.
    /// Each built path ends with value, so value selects which variant family is loaded, and it
    /// also takes part in the skip test for every sprite.
    /// </summary>
    public void ApplyLocalizedSprites2(string value) {
        // GetComponentsInChildren with no argument returns components on this GameObject and on
        // its active descendants only, so sprites under inactive children are not visited and keep
        // their current art.
        Image[] imageArray = gameObject.GetComponentsInChildren<Image>();
        for (int i = 1; i < imageArray.Length; i++) {
            // An Image with no sprite has no name to test or build a path from, so it is left
            // alone.
            if (null != imageArray[i].sprite) {
                // The sprite qualifies in two ways. Its name can contain the first fragment but
                // not the second fragment joined to value, so a name already carrying that joined
                // suffix is not matched by this half. Or LanguageManager can accept the name
                // outright.
                if ((imageArray[i].sprite.name.Contains("anthologycompletetitle") && !imageArray[i].sprite.name.Contains("." + value))
                        || (LanguageManager.GetInstanceTen().IsLocalizedPrefixAvailable(imageArray[i].sprite.name))) {
                    // With StringSplitOptions.None empty pieces are kept. Index 0 is the text
                    // before the first separator, the whole name when the separator is absent, or
                    // empty when the name starts with it.
                    string urlPath = imageArray[i].sprite.name.Split('e', StringSplitOptions.None)[0];
                    // LanguageManager rewrites the base name before the fixed fragment and value
                    // are appended, so the first lookup uses the rewritten form rather than the
                    // raw name.
                    urlPath = LanguageManager.GetInstanceSeven().LocalizeSetAvatarIndex(urlPath);
                    urlPath = urlPath + "https://story-api.example/cloud/" + value;
                    // Resources.Load returns null when no Sprite exists at that path under a
                    // Resources folder, and that null is what moves control to the alternate
                    // lookup below.
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        // The alternate path is tried only when this second, separate check
                        // passes. It is built from the raw sprite name and skips the
                        // LanguageManager rewrite used for the first path.
                        if (LanguageManager.GetInstanceEight().IsLocalizedGpskuPrefix(imageArray[i].sprite.name)) {
                            urlPath = imageArray[i].sprite.name.Split('\uFFF1', StringSplitOptions.None)[0];
                            urlPath = urlPath + "fdlse" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    // The implicit bool conversion on UnityEngine.Object is false for null, so the
                    // image changes only after a successful load from one of the two paths.
                    if (theSprite) {
                        imageArray[i].sprite = theSprite;
                        // When setNativeSize is set, SetNativeSize resizes the RectTransform to
                        // the new sprite's pixel size, so the layout follows the loaded art
                        // instead of keeping the old rect.
                        if (setNativeSize) {
                            imageArray[i].SetNativeSize();
                        }
                        // Only images that carry an HDTriggerPostProcess are considered for
                        // rescaling, and its stored rectTransformWidth and rectTransformHeight
                        // decide whether a rescale happens and which axis is used.
                        HDTriggerPostProcess hdPoser = imageArray[i].gameObject.GetComponent<HDTriggerPostProcess>();
                        if (null != hdPoser) {
                            // Any width that passes the 1747 test also passes the 984 test, so the
                            // height branch runs only for rects at least 823 tall and under 984
                            // wide. Width 1800 and height 500 passes on width and is scaled by
                            // width with ScaleBy07111(1800). Width 900 and height 900 passes on
                            // height and is scaled with ScaleBy1478(900). Width 1000 and height
                            // 800 fails both tests and keeps its size.
                            if (hdPoser.rectTransformHeight >= 823f || hdPoser.rectTransformWidth >= 1747f) {
                                RectTransform rectTransform = imageArray[i].gameObject.GetComponent<RectTransform>();
                                if (hdPoser.rectTransformWidth >= 984f) {
                                    LayoutHelper.ApplyWidthScale(rectTransform, DisplayTuning.ScaleBy07111(hdPoser.rectTransformWidth));
                                }
                                else {
                                    LayoutHelper.ApplyHeightScale(rectTransform, DisplayTuning.ScaleBy1478(hdPoser.rectTransformHeight));
                                }
                            }
                        }
                    }
                }
            }
        }

        // Toggles get the pressed, highlighted and disabled sprites tested and replaced one by
        // one, each with its own name fragments, LanguageManager checks and path suffix. The
        // toggle's resting sprite is not part of SpriteState.
        Toggle[] toggleArray = gameObject.GetComponentsInChildren<Toggle>();
        for (int i = 1; i < toggleArray.Length; i++) {
            // SpriteState is a struct, so this is a local copy. Each replacement edits the copy
            // and then assigns it back through spriteState. Without that assignment the toggle
            // would never show the new sprite.
            SpriteState spriteState = toggleArray[i].spriteState;
            if (null != spriteState.pressedSprite) {
                if ((spriteState.pressedSprite.name.Contains("psk") && !spriteState.pressedSprite.name.Contains("frcmpid" + value))
                    || (LanguageManager.GetInstanceTen().IsLocalizedLayerVideo(spriteState.pressedSprite.name))) {
                    // Empty pieces are kept here, so index 0 is whatever comes before the first
                    // separator, including an empty string when the name begins with it.
                    string urlPath = spriteState.pressedSprite.name.Split('\uFFBC', StringSplitOptions.None)[0];
                    urlPath = LanguageManager.GetInstanceFive().LocalizeTimeoutWarning(urlPath);
                    urlPath = urlPath + "confirmtitle" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceThree().IsLocalizedBackEnvPrefix(spriteState.pressedSprite.name)) {
                            // RemoveEmptyEntries drops empty pieces, so a leading separator does
                            // not produce an empty first element and index 0 is the first
                            // non-empty piece.
                            urlPath = spriteState.pressedSprite.name.Split('\uFFCC', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "firstAnthologyStoryIndexCache.json" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.pressedSprite = theSprite;
                        // All three states edit the same local copy, so a later write-back also
                        // carries any earlier state's change and never undoes it.
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
            // The highlighted state follows the same steps as the pressed state: skip test,
            // rewritten lookup, then an alternate lookup that is allowed only by its own check.
            if (null != spriteState.highlightedSprite) {
                if ((spriteState.highlightedSprite.name.Contains("NarrowScreenScaler(): reverted scale to original") && !spriteState.highlightedSprite.name.Contains("SceneLobbyManager2.ParkSearchFilterItem() - chip still on after restore (restore target missing?), forcing off" + value))
                    || (LanguageManager.GetInstanceEight().IsLocalizedSubscribePrefix(spriteState.highlightedSprite.name))) {
                    string urlPath = spriteState.highlightedSprite.name.Split('K', StringSplitOptions.None)[0];
                    urlPath = LanguageManager.GetInstanceSix().ReplaceEmsvLanguageTag(urlPath);
                    urlPath = urlPath + "rt" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceNine().IsLocalizedAnthologyTitle(spriteState.highlightedSprite.name)) {
                            urlPath = spriteState.highlightedSprite.name.Split('\uFFFF', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "popupcardoptionscollectedcopyinfo" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.highlightedSprite = theSprite;
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.disabledSprite) {
                // This condition has no inner parentheses, but it still groups as (contains and
                // not contains) or Localizable, because && binds tighter than ||. It therefore
                // behaves like the other tests.
                if (spriteState.disabledSprite.name.Contains("anthology") && !spriteState.disabledSprite.name.Contains("def" + value)
                    || (LanguageManager.Instance.Localizable(spriteState.disabledSprite.name))) {
                    // Here the piece after the first separator, index 1, becomes the base name,
                    // rather than the text before it.
                    string urlPath = spriteState.disabledSprite.name.Split('\uFFCC', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.Instance.ReplaceEmsvLanguageTag(urlPath);
                    urlPath = urlPath + "\"" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceTen().IsLocalizedCountryPrefix(spriteState.disabledSprite.name)) {
                            // The alternate disabled path also takes index 1, counted among the
                            // non-empty pieces because empty entries are removed.
                            urlPath = spriteState.disabledSprite.name.Split('\uFFD3', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "lck" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.disabledSprite = theSprite;
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
        }

        // Buttons get the same three-state handling as toggles. Each successful load is written
        // back into the button's spriteState from the edited copy.
        Button[] buttonArray = gameObject.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttonArray.Length; i++) {
            SpriteState spriteState = buttonArray[i].spriteState;
            if (null != spriteState.pressedSprite) {
                if ((spriteState.pressedSprite.name.Contains("There needs to be one active App42Manager script on a GameObject in your scene.") && !spriteState.pressedSprite.name.Contains("ProfileItem.OnBackendGetPublicProfileProfileItemException() - Account.Instance.userPublicProfile is null, replacing with temp copy" + value))
                        || (LanguageManager.GetInstanceEleven().IsLocalizedSubscribePrefix(spriteState.pressedSprite.name))) {
                    // With RemoveEmptyEntries, index 1 is the second non-empty piece, so doubled
                    // or leading separators do not shift which piece is used.
                    string urlPath = spriteState.pressedSprite.name.Split('t', StringSplitOptions.RemoveEmptyEntries)[1];
                    urlPath = LanguageManager.GetInstanceFive().LocalizeSetAvatarIndex(urlPath);
                    urlPath = urlPath + "[LoadingEnv] " + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceOne().IsLocalizedSubscribePrefix(spriteState.pressedSprite.name)) {
                            urlPath = spriteState.pressedSprite.name.Split('\uFFF7', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "Asset bundle load operation failed during parallel mode." + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.pressedSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.highlightedSprite) {
                if ((spriteState.highlightedSprite.name.Contains("MB screen:") && !spriteState.highlightedSprite.name.Contains("GamePassExpireFinalRewardPossess" + value))
                        || (LanguageManager.GetInstanceSeven().IsLocalizedSubscribePrefix(spriteState.highlightedSprite.name))) {
                    // The text after the first separator, with empty pieces kept, is the base, and
                    // LocalizeChatClose rewrites it before the suffix is added.
                    string urlPath = spriteState.highlightedSprite.name.Split('\uFF8B', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.GetInstanceSeven().LocalizeChatClose(urlPath);
                    urlPath = urlPath + "OnStorySplashManagerDismissed" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceFour().IsLocalizedAnthologyTitle(spriteState.highlightedSprite.name)) {
                            // The alternate highlighted path uses the second non-empty piece of
                            // the raw name and takes no LanguageManager rewrite.
                            urlPath = spriteState.highlightedSprite.name.Split('`', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "ops" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.highlightedSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.disabledSprite) {
                if ((spriteState.disabledSprite.name.Contains("_Center") && !spriteState.disabledSprite.name.Contains("freq" + value))
                        || (LanguageManager.Instance.IsLocalizedAssetBundlePrefix(spriteState.disabledSprite.name))) {
                    // The disabled sprite's base is the first non-empty piece, rewritten by
                    // LocalizeFileName before the fixed fragment and value are appended.
                    string urlPath = spriteState.disabledSprite.name.Split('\uFFE2', StringSplitOptions.RemoveEmptyEntries)[0];
                    urlPath = LanguageManager.GetInstanceSix().LocalizeFileName(urlPath);
                    urlPath = urlPath + "varConditionValue" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceTen().IsLocalizedAnthologyTitle(spriteState.disabledSprite.name)) {
                            urlPath = spriteState.disabledSprite.name.Split('(', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "download run " + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.disabledSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
        }

        // Sprite renderers have no SpriteState and no RectTransform step, so only their single
        // sprite is tested and replaced.
        SpriteRenderer[] spriteRenderArray = gameObject.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteRenderArray.Length; i++) {
            if (null != spriteRenderArray[i].sprite) {
                if ((spriteRenderArray[i].sprite.name.Contains("Collections") && !spriteRenderArray[i].sprite.name.Contains("CORE_CHECK_POINT_START" + value))
                        || (LanguageManager.GetInstanceTen().IsLocalizedGpskuPrefix(spriteRenderArray[i].sprite.name))) {
                    string urlPath = spriteRenderArray[i].sprite.name.Split('\uFFF4', StringSplitOptions.None)[0];
                    urlPath = LanguageManager.GetInstanceThree().ReplaceEmsvLanguageTag(urlPath);
                    urlPath = urlPath + "aindas1" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceEleven().IsLocalizedGpskuPrefix(spriteRenderArray[i].sprite.name)) {
                            urlPath = spriteRenderArray[i].sprite.name.Split('\uFFCE', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "PremiumChoicePurchased(1) - Could not parse choice data:" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        // A SpriteRenderer draws the sprite at its own size and pixels-per-unit,
                        // so nothing here resizes it after the swap.
                        spriteRenderArray[i].sprite = theSprite;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same traversal and the same replace-only-on-success rule as ApplyLocalizedSprites2,
    /// with its own fragments, checks, suffixes and rescale thresholds. Each pass reads the current
    /// sprite names, so running it after another pass tests the names that pass installed.
    /// </summary>
    public void ApplyFallbackSprites2(string value) {
        Image[] imageArray = gameObject.GetComponentsInChildren<Image>();
        for (int i = 1; i < imageArray.Length; i++) {
            if (null != imageArray[i].sprite) {
                if ((imageArray[i].sprite.name.Contains("sksn") && !imageArray[i].sprite.name.Contains("wofbutton1" + value))
                        || (LanguageManager.GetInstanceFive().IsLocalizedCountryPrefix(imageArray[i].sprite.name))) {
                    // The base is the second non-empty piece of the name, and
                    // LocalizeReturnUrlPrefix rewrites it before the suffix is added.
                    string urlPath = imageArray[i].sprite.name.Split('\uFFDC', StringSplitOptions.RemoveEmptyEntries)[1];
                    urlPath = LanguageManager.GetInstanceEight().LocalizeReturnUrlPrefix(urlPath);
                    urlPath = urlPath + "acomp2" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.Instance.IsLocalizedLayerVideo(imageArray[i].sprite.name)) {
                            // The alternate path keeps empty pieces and takes index 1, the text
                            // after the first separator.
                            urlPath = imageArray[i].sprite.name.Split('7', StringSplitOptions.None)[1];
                            urlPath = urlPath + "onLoadingThemeSubscribeRequested" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        imageArray[i].sprite = theSprite;
                        if (setNativeSize) {
                            imageArray[i].SetNativeSize();
                        }
                        HDTriggerPostProcess hdPoser = imageArray[i].gameObject.GetComponent<HDTriggerPostProcess>();
                        if (null != hdPoser) {
                            // Width 1900 and height 400 passes on width (1900 >= 1897) and is
                            // scaled by width with ScaleBy1478(1900). Width 1000 and height 700
                            // passes on height and, being under 1059, is scaled with
                            // ScaleBy1478(700). Width 1500 and height 600 fails both tests and
                            // keeps its size.
                            if (hdPoser.rectTransformHeight >= 612f || hdPoser.rectTransformWidth >= 1897f) {
                                RectTransform rectTransform = imageArray[i].gameObject.GetComponent<RectTransform>();
                                if (hdPoser.rectTransformWidth >= 1059f) {
                                    LayoutHelper.ApplyWidthScale(rectTransform, DisplayTuning.ScaleBy1478(hdPoser.rectTransformWidth));
                                }
                                else {
                                    LayoutHelper.ApplyHeightScale(rectTransform, DisplayTuning.ScaleBy1478(hdPoser.rectTransformHeight));
                                }
                            }
                        }
                    }
                }
            }
        }

        // This toggle pass checks the pressed, highlighted and disabled states in turn. Each edit
        // goes into one SpriteState copy, and the copy is written back after every successful
        // load.
        Toggle[] toggleArray = gameObject.GetComponentsInChildren<Toggle>();
        for (int i = 1; i < toggleArray.Length; i++) {
            SpriteState spriteState = toggleArray[i].spriteState;
            if (null != spriteState.pressedSprite) {
                if ((spriteState.pressedSprite.name.Contains("assetbundleavatarextensionpack") && !spriteState.pressedSprite.name.Contains("esv" + value))
                    || (LanguageManager.GetInstanceEleven().IsLocalizedSubscribePrefix(spriteState.pressedSprite.name))) {
                    // The pressed sprite's base is the text after the first separator, rewritten
                    // by LocalizeChatClose before the fixed fragment and value are appended.
                    string urlPath = spriteState.pressedSprite.name.Split('D', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.GetInstanceEight().LocalizeChatClose(urlPath);
                    urlPath = urlPath + "[ " + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceSeven().IsLocalizedPrefixAvailable(spriteState.pressedSprite.name)) {
                            urlPath = spriteState.pressedSprite.name.Split('?', StringSplitOptions.None)[1];
                            urlPath = urlPath + "isv" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.pressedSprite = theSprite;
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.highlightedSprite) {
                if ((spriteState.highlightedSprite.name.Contains("OnChoiceExtendedPanelSlideShownComplete") && !spriteState.highlightedSprite.name.Contains("_AlphaTex" + value))
                    || (LanguageManager.GetInstanceNine().IsLocalizedLayerVideo(spriteState.highlightedSprite.name))) {
                    // The highlighted base is index 1 with empty pieces kept, so a name that
                    // starts with the separator gets the whole following segment.
                    string urlPath = spriteState.highlightedSprite.name.Split('\u001F', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.GetInstanceSeven().LocalizeChatClose(urlPath);
                    urlPath = urlPath + "OnGamePassUnlockContinueToPurchasingScreen" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceTen().IsLocalizedAnthologyTitle(spriteState.highlightedSprite.name)) {
                            urlPath = spriteState.highlightedSprite.name.Split('v', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "ButtonAvatar" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.highlightedSprite = theSprite;
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.disabledSprite) {
                if ((spriteState.disabledSprite.name.Contains("OnLiveProfileThemesLoaderStart") && !spriteState.disabledSprite.name.Contains("CARD_STORY_ID_EXTENSION4" + value))
                    || (LanguageManager.GetInstanceFive().IsLocalizedLayerVideo(spriteState.disabledSprite.name))) {
                    // The first non-empty piece is the disabled base, and it passes through
                    // LocalizeSplitsTag before the suffix is added.
                    string urlPath = spriteState.disabledSprite.name.Split('l', StringSplitOptions.RemoveEmptyEntries)[0];
                    urlPath = LanguageManager.Instance.LocalizeSplitsTag(urlPath);
                    urlPath = urlPath + "ok" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceNine().IsLocalizedBackEnvPrefix(spriteState.disabledSprite.name)) {
                            urlPath = spriteState.disabledSprite.name.Split('\uFF9F', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "black" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.disabledSprite = theSprite;
                        toggleArray[i].spriteState = spriteState;
                    }
                }
            }
        }

        // The button pass mirrors the toggle pass above. Each state has its own fragments and
        // checks, and SpriteState is written back after each replacement.
        Button[] buttonArray = gameObject.GetComponentsInChildren<Button>();
        for (int i = 1; i < buttonArray.Length; i++) {
            SpriteState spriteState = buttonArray[i].spriteState;
            if (null != spriteState.pressedSprite) {
                if ((spriteState.pressedSprite.name.Contains("OnApplicationFocusNeedToUpdateCurrency") && !spriteState.pressedSprite.name.Contains("</i>" + value))
                        || (LanguageManager.GetInstanceSeven().IsLocalizedLayerVideo(spriteState.pressedSprite.name))) {
                    string urlPath = spriteState.pressedSprite.name.Split('\uFFDE', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.Instance.LocalizeSplitsTag(urlPath);
                    urlPath = urlPath + "skinshopinfounlockgate" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceNine().IsLocalizedSubscribePrefix(spriteState.pressedSprite.name)) {
                            // The alternate pressed path keeps empty pieces, so index 0 can be
                            // empty when the name starts with the separator.
                            urlPath = spriteState.pressedSprite.name.Split('3', StringSplitOptions.None)[0];
                            urlPath = urlPath + "top" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.pressedSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.highlightedSprite) {
                if ((spriteState.highlightedSprite.name.Contains("OnConsumeEnergySuccess") && !spriteState.highlightedSprite.name.Contains("ZZZ" + value))
                        || (LanguageManager.GetInstanceOne().IsLocalizedGpskuPrefix(spriteState.highlightedSprite.name))) {
                    // The highlighted base is the text after the first separator, rewritten by
                    // LocalizeReturnUrlPrefix.
                    string urlPath = spriteState.highlightedSprite.name.Split('\uFFFD', StringSplitOptions.None)[1];
                    urlPath = LanguageManager.GetInstanceThree().LocalizeReturnUrlPrefix(urlPath);
                    urlPath = urlPath + "OnStorySplashManagerAdsProviderAdSuccess" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceFour().Localizable(spriteState.highlightedSprite.name)) {
                            urlPath = spriteState.highlightedSprite.name.Split('T', StringSplitOptions.RemoveEmptyEntries)[1];
                            urlPath = urlPath + "spsku" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.highlightedSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
            if (null != spriteState.disabledSprite) {
                if ((spriteState.disabledSprite.name.Contains("0.000") && !spriteState.disabledSprite.name.Contains("ActivePowerUps + purchasemanagecanmakepurchases -> " + value))
                        || (LanguageManager.GetInstanceTen().IsLocalizedCountryPrefix(spriteState.disabledSprite.name))) {
                    // The disabled base is the second non-empty piece after splitting on slashes,
                    // and LocalizeChatClose rewrites it before the suffix is added.
                    string urlPath = spriteState.disabledSprite.name.Split('/', StringSplitOptions.RemoveEmptyEntries)[1];
                    urlPath = LanguageManager.GetInstanceSix().LocalizeChatClose(urlPath);
                    urlPath = urlPath + "YYY" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceEight().IsLocalizedAnthologyTitle(spriteState.disabledSprite.name)) {
                            urlPath = spriteState.disabledSprite.name.Split('\uFFA4', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "OnGamePassExpire" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteState.disabledSprite = theSprite;
                        buttonArray[i].spriteState = spriteState;
                    }
                }
            }
        }

        // The sprite renderer pass swaps only the sprite, with no resizing, as in
        // ApplyLocalizedSprites2.
        SpriteRenderer[] spriteRenderArray = gameObject.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteRenderArray.Length; i++) {
            if (null != spriteRenderArray[i].sprite) {
                if ((spriteRenderArray[i].sprite.name.Contains("There needs to be one active AudioManager script on a GameObject in your scene.") && !spriteRenderArray[i].sprite.name.Contains("[LoadingEnv] " + value))
                    || (LanguageManager.GetInstanceEight().Localizable(spriteRenderArray[i].sprite.name))) {
                    // Index 1 of the pieces left after empty ones are removed is the base, and
                    // LocalizeFileName rewrites it before the fixed fragment and value are
                    // appended.
                    string urlPath = spriteRenderArray[i].sprite.name.Split('\u0015', StringSplitOptions.RemoveEmptyEntries)[1];
                    urlPath = LanguageManager.GetInstanceEight().LocalizeFileName(urlPath);
                    urlPath = urlPath + "ImageEnvironmentMorph" + value;
                    Sprite theSprite = Resources.Load<Sprite>(urlPath);
                    if (null == theSprite) {
                        if (LanguageManager.GetInstanceTwo().Localizable(spriteRenderArray[i].sprite.name)) {
                            urlPath = spriteRenderArray[i].sprite.name.Split('\uFFDA', StringSplitOptions.RemoveEmptyEntries)[0];
                            urlPath = urlPath + "sp1" + value;
                            theSprite = Resources.Load<Sprite>(urlPath);
                        }
                    }
                    if (theSprite) {
                        spriteRenderArray[i].sprite = theSprite;
                    }
                }
            }
        }
    }

    /// <summary>
    /// When IsScreenTallerThan1200 is true, ApplyLocalizedSprites2 runs with "%". Otherwise
    /// ApplyFallbackSprites2 runs with an empty value. The early return means only one of them
    /// runs per call.
    /// </summary>
    private void ShowProgress() {
        if (DisplayTuning.IsScreenTallerThan1200()) {
            ApplyLocalizedSprites2("%");
            return;
        }
        ApplyFallbackSprites2("");
    }

    /// <summary>
    /// When IsHeightAboveMinimumC is true, ApplyLocalizedSprites2 runs with "retry".
    /// Otherwise ApplyFallbackSprites2 runs with an empty value. The return keeps the two from both
    /// running.
    /// </summary>
    private void HandleRetryPressed() {
        if (DisplayTuning.IsHeightAboveMinimumC()) {
            ApplyLocalizedSprites2("retry");
            return;
        }
        ApplyFallbackSprites2("");
    }
}
