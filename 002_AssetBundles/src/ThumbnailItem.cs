/*
 * Drives one story card in a lobby carousel, small or large, from an anthology preview: image or
 * frame animation, logo, hint tag, rating, filter icon and localized title, description and genre
 * line. SetContent must run first, because it stores the index, hint and preview that
 * OnLanguageChange, UpdateGraphics, HideThumbnailTagObject and Update read later. Search results
 * reuse the card through SetSearchMatch or SetCardChips, which show a percentage ring and up to
 * two word chips; ClearSearchMatch hides both again. Snap, pointer and loading methods only toggle
 * or fade existing images.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;

public class ThumbnailItem : MonoBehaviour {

    /// <summary>
    /// Event name shared with the EventDispatcher; the card subscribes in OnEnable and unsubscribes
    /// in OnDisable, so only enabled cards react.
    /// </summary>
    public const string onNeedToHideThumbnailTagObject = "OnNeedToHideThumbnailTagObject";
    public int index = 0;
    public Image thumbnail;
    public Image logo;
    public Image stroke;
    public Image flash;
    public Image playingIconTag;
    public Image itemTagIcon;
    public GameObject ratingGameObject;
    public Image itemRatingIcon;
    public Image itemRatingIconImage; 
    public Image itemVotesIconImage;
    public TextMeshProUGUI itemTagText;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI rating;
    public AnimationCanvasGroupAlpha genresObjectAnimation;
    public TextMeshProUGUI genresText;
    public Image autographImage;
    public bool isLarge = false;
    public Button openFocusButton;
    public Image filterIcon;
    public Sprite[] filterSprites;
    public GameObject innerShadow;
    public GameObject freePlayModeObj;
    public GameObject miniLoadingAnimation;

    // Popular number sprite
    public Image popularNumber;
    public Image popularNumberLow;
    public Sprite[] popularNumberSprites;

    // Search ring — percentage ring
    public GameObject searchRingRoot;
    public Image searchRingFill;
    public TextMeshProUGUI searchRingNumber;

    // Search chips
    public GameObject searchChipsRoot;
    // Chips are an ordered array: [0] = head word, [1] = best-fitting second word, the rest stay hidden
    public GameObject[] searchChips;
    public TextMeshProUGUI[] searchChipTexts;
    // Maximum pixel width available for all chips combined
    public float searchChipsMaxWidth = 266f;
    // Horizontal padding inside each chip pill (left + right combined)
    public float searchChipPadding = 24f;
    // Horizontal gap between the two chips
    public float searchChipSpacing = 6f;

    /// <summary>
    /// Ring label font size read from the prefab on the first SetSearchMatch call and cached, so
    /// that later size changes start from the original size instead of compounding.
    /// </summary>
    float ringFontSize = 0f;
    /// <summary>
    /// Scale factor for the "-" label shown when the percent is negative.
    /// </summary>
    const float RingFontGrowthFactor = 1.625f;
    /// <summary>
    /// Click handler for small cards only; large cards attach the action straight to
    /// openFocusButton.
    /// </summary>
    UnityEngine.Events.UnityAction onOpenFocusPanelEvent;
    /// <summary>
    /// Name of the current StoryHintKind value, used as the localization key for the tag text.
    /// </summary>
    string anthologyHint;
    Sprite itemTagIconSpriteInDevelopment;
    Sprite itemTagIconSpriteNew;
    Sprite itemTagIconSpritePlaying;
    Sprite itemTagIconSpriteUpdated;
    StoryFilter primaryFilter = StoryFilter.filterNone;
    /// <summary>
    /// Preview passed to SetContent; UpdateGraphics compares it with newer previews and replaces it
    /// once a full one arrives.
    /// </summary>
    AssetAnthologyPreview2 currentAnthlogy;
    /// <summary>
    /// Reused buffer holding every search word after the head word, so SetSearchMatch does not
    /// allocate a new list on each call.
    /// </summary>
    List<string> cachedChipWords = new List<string>();

    void Awake() {
        // On any platform tier other than 0, the stroke starts invisible; the snap methods set its
        // alpha back to 1 before fading it.
        if ((int)PlatformChecks.GetCurrentTier() != 0 && null != stroke.GetComponent<CanvasGroup>()) {
            stroke.GetComponent<CanvasGroup>().alpha = 0f;
        }
    }

    void OnDisable() {
        EventDispatcher.Instance.UnsubscribeC(onNeedToHideThumbnailTagObject, new UnityAction(HideThumbnailTagObject));
    }

    /// <summary>
    /// Apply a search match to this thumbnail item: the ring shows the percentage,
    /// the chips show the first word and the first other word that fits beside it.
    /// </summary>
    public void SetSearchMatch(string[] words, int percent) {
        try {
            ClearSearchMatch();

            // Ring
            if (null != searchRingRoot && null != searchRingFill && null != searchRingNumber) {
                SwapSpritesToHD(searchRingRoot);
                // Caching happens only while the cache is still zero or negative, so this reads
                // the font size once, before any resize.
                if (ringFontSize <= 0f) ringFontSize = searchRingNumber.fontSize;
                float w = ringFontSize;
                // A negative percent means no score: the label becomes "-" at 1.625 times the
                // size, with an empty fill. With a base of 32 the dash is drawn at 52. A value of
                // 100 or more drops one point to 31 so that three digits fit.
                if (percent < 0) w = ringFontSize * RingFontGrowthFactor;
                else if (percent >= 100) w = ringFontSize - 1f;
                searchRingNumber.fontSize = w;
                // The fill is clamped to 0..1, so 150 shows a full ring while its label still
                // reads 150.
                searchRingFill.fillAmount = percent >= 0 ? Mathf.Clamp01(percent / 100f) : 0f;
                string pct = percent >= 0 ? percent.ToString() : "-";
                searchRingNumber.text = pct;
                // The text is set through both the property and SetText with a forced update, so
                // the layout reflects the new string at once.
                searchRingNumber.SetText(pct, true);
                searchRingRoot.SetActive(true);
            }

            // Chips — collect all words then try best-fit pair
            if (words == null || words.Length == 0) return;
            if (null == searchChipsRoot || searchChips == null || searchChipTexts == null) return;

            cachedChipWords.Clear();
            // The head word is left out of the candidates, and ApplyBestChipFit also skips any
            // later word that equals it without regard to case.
            for (int i = 1; i < words.Length; i++) cachedChipWords.Add(words[i]);
            ApplyBestChipFit(words[0], cachedChipWords);
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Turn off search card presentation without changing hint / anthology type.
    /// </summary>
    public void ClearSearchMatch() {
        if (null != searchRingRoot && searchRingRoot.activeSelf) {
            searchRingRoot.SetActive(false);
        }
        if (null != searchChipsRoot && searchChipsRoot.activeSelf) {
            searchChipsRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Clears any ring, then shows chips for the head word. Returns the second word that was
    /// placed, or null when none fit or the setup failed.
    /// </summary>
    public string SetCardChips(string headWord, List<string> candidates) {
        try {
            ClearSearchMatch();
            return ApplyBestChipFit(headWord, candidates);
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return null;
    }

    /// <summary>
    /// Chip 0 always gets the head word. Chip 1 gets the first candidate, in list order, whose
    /// measured width fits next to it. It is the first fit, not the widest one. With a head text
    /// width of 100, padding 24 and spacing 6, 266 − 124 − 6 leaves 136 px, so a candidate fits
    /// only if its text is at most 112 px wide.
    /// </summary>
    string ApplyBestChipFit(string headWord, List<string> candidates) {
        // An empty head word, or fewer than two chips or chip texts, leaves the chips untouched
        // and returns null.
        if (headWord == null || headWord.Length == 0 || null == searchChipsRoot || searchChips == null || searchChipTexts == null || searchChips.Length < 2 || searchChipTexts.Length < 2) return null;

        // The HD sprites are loaded before measuring, and the measurement depends only on the TMP
        // text settings.
        SwapSpritesToHD(searchChipsRoot);
        // GetPreferredValues measures the string with chip text 0's font settings without changing
        // its content.
        float headW = searchChipTexts[0].GetPreferredValues(headWord).x + searchChipPadding;

        string bestBgWord = null;
        if (candidates != null) {
            for (int i = 0; i < candidates.Count; i++) {
                if (candidates[i] == null || candidates[i].Length == 0) continue;
                if (string.Equals(candidates[i], headWord, System.StringComparison.OrdinalIgnoreCase)) continue;
                // Candidates are measured with chip text 1's settings, which may use a different
                // font or size than the head chip.
                float bgW = searchChipTexts[1].GetPreferredValues(candidates[i]).x + searchChipPadding;
                if (headW + searchChipSpacing + bgW <= searchChipsMaxWidth) {
                    bestBgWord = candidates[i];
                    break;
                }
            }
        }

        searchChipTexts[0].text = headWord;
        searchChipTexts[0].SetText(headWord);
        searchChips[0].SetActive(true); // head chip always visible

        if (bestBgWord != null) {
            searchChipTexts[1].text = bestBgWord;
            searchChipTexts[1].SetText(bestBgWord);
        }
        // With no fitting candidate the second chip is hidden, and its text keeps whatever it
        // showed before.
        searchChips[1].SetActive(bestBgWord != null);

        // Any extra chips from index 2 on are always hidden.
        for (int i = 2; i < searchChips.Length; i++) {
            if (null != searchChips[i]) searchChips[i].SetActive(false);
        }

        searchChipsRoot.SetActive(true);
        return bestBgWord;
    }

    void SwapSpritesToHD(GameObject root) {
        if (null == root || !DisplayTuning.IsScreenTallerThan1200()) return;
        Image[] images = root.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++) {
            if (null == images[i].sprite) continue;
            string spriteName = images[i].sprite.name;
            if (spriteName.EndsWith("@SD")) {
                Sprite hdSprite = Resources.Load<Sprite>(spriteName.Substring(0, spriteName.Length - 3) + "@HD");
                if (null != hdSprite) {
                    images[i].sprite = hdSprite;
                }
            }
        }
    }

    /// <summary>
    /// Applies the same width test as ApplyBestChipFit to one fixed pair without touching the UI,
    /// so a caller can check a pairing before calling SetCardChips.
    /// </summary>
    public bool CardChipsFit(string headWord, string backgroundWord) {
        try {
            if (headWord == null || headWord.Length == 0 || backgroundWord == null || backgroundWord.Length == 0 || searchChipTexts == null || searchChipTexts.Length < 2 || null == searchChipTexts[0] || null == searchChipTexts[1]) return false;
            float headW = searchChipTexts[0].GetPreferredValues(headWord).x + searchChipPadding;
            float bgW = searchChipTexts[1].GetPreferredValues(backgroundWord).x + searchChipPadding;
            return headW + searchChipSpacing + bgW <= searchChipsMaxWidth;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return false;
    }

    /// <summary>
    /// Returns the texts of active chips that are not empty, in chip order, or null when the chip
    /// row is hidden or shows nothing.
    /// </summary>
    public string[] GetShownChipWords() {
        try {
            if (null == searchChipsRoot || !searchChipsRoot.activeSelf || searchChips == null || searchChipTexts == null) return null;

            var words = new List<string>();
            for (int i = 0; i < searchChips.Length && i < searchChipTexts.Length; i++) {
                if (null != searchChips[i] && searchChips[i].activeSelf && null != searchChipTexts[i] && !string.IsNullOrEmpty(searchChipTexts[i].text)) {
                    words.Add(searchChipTexts[i].text);
                }
            }
            return words.Count > 0 ? words.ToArray() : null;
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return null;
    }

    /// <summary>
    /// Fills the card for one anthology. Large cards build or refresh an ImageFrameAnimation from
    /// the preview frames and wire the action to openFocusButton. Small cards use the static small
    /// thumbnail and keep the action for OpenFocusPanelOnPointerUp. Each logo offset adds to the
    /// current x, while y is set outright and the scale multiplies the current scale, so repeated
    /// calls on one card build on earlier ones.
    /// </summary>
    public void SetContent(AssetAnthologyPreview2 anthology, UnityAction action, StoryHintKind hint, Sprite hintIconSprite, Sprite hintIconAnimationSprite, Sprite hintIconPlayingSprite, Sprite hintIconUpdatedSprite, IntRange review, StoryFilter filter) {
        currentAnthlogy = anthology;
        ClearSearchMatch();
        if (null != innerShadow) {
            innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, anthology.innerShadowFrontAlpha);
        }
        primaryFilter = filter;
        index = anthology.index;
        // The hint's enum name is stored and later passed to the localization lookup in
        // OnLanguageChange.
        anthologyHint = hint.ToString();
        itemTagIconSpriteInDevelopment = hintIconSprite;
        itemTagIconSpriteNew = hintIconAnimationSprite;
        itemTagIconSpritePlaying = hintIconPlayingSprite;
        itemTagIconSpriteUpdated = hintIconUpdatedSprite;
        UpdateTagIcon(hint);
        // filterSprites is indexed by the enum's integer value, so its order must match
        // StoryFilter.
        filterIcon.sprite = filterSprites[(int)filter];
        filterIcon.SetNativeSize();

        // By default the rating icon shows and the votes icon is hidden. A review whose Maximum is
        // above zero swaps them and writes that number. A null review hides the whole rating
        // block.
        if (null != itemRatingIconImage) {
            itemRatingIconImage.gameObject.SetActive(true);
        }
        if (null != itemVotesIconImage) {
            itemVotesIconImage.gameObject.SetActive(false);
        }
        if (review != null) {
            int rateToShow = review.Maximum;
            if (rateToShow > 0) {
                if (null != itemRatingIconImage) {
                    itemRatingIconImage.gameObject.SetActive(false);
                }
                if (null != itemVotesIconImage) {
                    itemVotesIconImage.gameObject.SetActive(true);
                }
                rating.text = rateToShow.ToString() + " " + LocalizationManager2.Instance.GetLocalizedText("");
            }
        } else {
            ratingGameObject.SetActive(false);
        }


        if (isLarge) {
            // The first frame is shown right away; the animation component then cycles the full
            // frame list.
            thumbnail.sprite = anthology.GetFramesIfAnyBlurred3()[0];
            if (null == thumbnail.gameObject.GetComponent<ImageFrameAnimation>()) {
                thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = anthology.frameChangeInterval;
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = anthology.GetFramesIfAnyBlurred3().ToArray();
            } else {
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = anthology.frameChangeInterval;
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = anthology.GetFramesIfAnyBlurred3().ToArray();
            }
            // A negative pauseFrame means no pause, stored as pauseFrame -1 and pauseTime 0.
            if (anthology.pauseFrame >= 0) {
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = anthology.pauseFrame;
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = anthology.pauseTime;
            } else {
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = 0;
            }
            thumbnail.gameObject.GetComponent<ImageFrameAnimation>().reverseDirection = anthology.reverseDirection;

            logo.sprite = anthology.logo;
            logo.SetNativeSize();
            logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + anthology.logoOffsetX, anthology.logoOffsetY);
            logo.rectTransform.localScale = logo.rectTransform.localScale * anthology.logoScaleFactor;

            openFocusButton.onClick.AddListener(action);
        } else {
            thumbnail.sprite = anthology.thumbnailSmall;
            logo.sprite = anthology.logoSmall;
            logo.SetNativeSize();
            logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + anthology.logoOffsetXSmall, anthology.logoOffsetYSmall);
            logo.rectTransform.localScale = logo.rectTransform.localScale * anthology.logoScaleFactorSmall;
            onOpenFocusPanelEvent = action;
        }

        if (null != freePlayModeObj) {
            freePlayModeObj.gameObject.SetActive(false);
        }

        if(null != autographImage) {
            autographImage.gameObject.SetActive(false);
        }

        // Texts are filled only after index and anthologyHint are set above, because
        // OnLanguageChange reads both.
        OnLanguageChange();

        // A preview marked as mini starts the loading spinner; UpdateGraphics hides it once a full
        // preview replaces it.
        if (null != anthology && AssetLookup.IsMiniPreview(anthology)) {
            ShowMiniLoadingAnimation();
        }
    }

    /// <summary>
    /// Picks one of the four stored sprites for the hint. hintOnHiatus and hintDiscontinued share
    /// one sprite, and any hint not listed gets the in-development sprite. hintNone hides the tag
    /// icon whatever sprite was set.
    /// </summary>
    void UpdateTagIcon(StoryHintKind hint) {
        if (hint == StoryHintKind.hintInDevelopment) {
            itemTagIcon.sprite = itemTagIconSpriteNew;
        } else if (hint == StoryHintKind.hintOnHiatus) {
            itemTagIcon.sprite = itemTagIconSpriteUpdated;
        } else if (hint == StoryHintKind.hintDiscontinued) {
            itemTagIcon.sprite = itemTagIconSpriteUpdated;
        } else if (hint == StoryHintKind.hintCompleted) {
            itemTagIcon.sprite = itemTagIconSpritePlaying;
        } else {
            itemTagIcon.sprite = itemTagIconSpriteInDevelopment;
        }
        if (hint == StoryHintKind.hintNone) {
            itemTagIcon.gameObject.SetActive(false);
            return;
        }
        itemTagIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Cuts the description to the character count TextMeshPro reports after a forced canvas
    /// update. It removes more characters on taller aspect ratios, drops trailing punctuation and
    /// spaces, and appends "...". For example, with 120 counted characters and a ratio of 2.35, the
    /// limit becomes 96. The text is cut to 93 characters, and if it then ends in ", " both are
    /// stripped before "..." is added.
    /// </summary>
    void TruncateDescription() {
        Canvas.ForceUpdateCanvases();
        try {
            if (description.text.Length > 0 && description.textInfo != null) {
                int truncationLimit = description.textInfo.characterCount;
                // Only the first rule whose ratio and count both pass applies. With a ratio of 2.6
                // and a count of 35, the 40 rule fails on the count, so 32 is subtracted.
                if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.5f && truncationLimit > 40) {
                    truncationLimit -= 40;
                } else if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.4f && truncationLimit > 32) {
                    truncationLimit -= 32;
                } else if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.3f && truncationLimit > 24) {
                    truncationLimit -= 24;
                } else if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.2f && truncationLimit > 16) {
                    truncationLimit -= 16;
                } else if (DisplayTuning.AspectRatioHeightOverWidthI() > 2.1f && truncationLimit > 8) {
                    truncationLimit -= 8;
                }
                string truncatedText = description.text;
                int textLength = description.text.Length;
                string ellipsis = "...";
                if (textLength > truncationLimit) {
                    truncatedText = truncatedText.Remove(truncationLimit - ellipsis.Length);
                    // The loop starts at the last remaining character and removes it for as long
                    // as it is punctuation or whitespace, moving one step left each time.
                    for (int nextCharacterToCheck = ellipsis.Length + 1; truncationLimit - nextCharacterToCheck >= 0 && (char.IsPunctuation(truncatedText[truncationLimit - nextCharacterToCheck]) || char.IsWhiteSpace(truncatedText[truncationLimit - nextCharacterToCheck])); truncatedText = truncatedText.Remove(truncationLimit - nextCharacterToCheck), ++nextCharacterToCheck) {
                        ;
                    }
                    truncatedText += ellipsis;
                    description.text = truncatedText;
                    description.SetText(truncatedText);
                }
            }
        } catch (Exception e) {
            // Any exception here, including a limit below three, replaces the description with the
            // not-found marker.
            description.text = "string_not_found";
            description.SetText("string_not_found");
            GameUtils.LogException3(e);
        }
    }

    private void OnEnable() {
        if (null != innerShadow) {
            innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        // Paired with the unsubscribe in OnDisable, so the card gets tag-hide events only while it
        // is enabled.
        EventDispatcher.Instance.Subscribe(onNeedToHideThumbnailTagObject, new UnityAction(HideThumbnailTagObject));
    }

    /// <summary>
    /// Shows ranking sprite num. It goes on the upper image when the tag icon is visible and on the
    /// lower one otherwise, so call it after the tag state is set. An out-of-range num does
    /// nothing.
    /// </summary>
    public void SetPopularNumber(int num) {
        try {
            if (popularNumberSprites == null || num < 0 || num >= popularNumberSprites.Length) return;
            if (itemTagIcon.gameObject.activeSelf) {
                popularNumber.sprite = popularNumberSprites[num];
                popularNumber.SetNativeSize();
                popularNumber.gameObject.SetActive(true);
            } else {
                popularNumberLow.sprite = popularNumberSprites[num];
                popularNumberLow.SetNativeSize();
                popularNumberLow.gameObject.SetActive(true);
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Uses the card's sibling index as the rank. If the index is past the sprite array, the image
    /// is still activated and keeps its previous sprite.
    /// </summary>
    public void SetPopularNumber() {
        if (itemTagIcon.gameObject.activeSelf) {
            if (transform.GetSiblingIndex() < popularNumberSprites.Length) {
                popularNumber.sprite = popularNumberSprites[transform.GetSiblingIndex()];
                popularNumber.SetNativeSize();
            }
            popularNumber.gameObject.SetActive(true);
            return;
        }
        if (transform.GetSiblingIndex() < popularNumberSprites.Length) {
            popularNumberLow.sprite = popularNumberSprites[transform.GetSiblingIndex()];
            popularNumberLow.SetNativeSize();
        }
        popularNumberLow.gameObject.SetActive(true);
    }

    void HideThumbnailTagObject() {
        // The event carries an anthology index; only the card showing that anthology hides its tag
        // icon.
        int removedAnthologyId = EventDispatcher.Instance.GetIntDataC();
        if (null != currentAnthlogy && removedAnthologyId == currentAnthlogy.index) {
            itemTagIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces a mini preview with a full one on large cards. It does nothing when the skip flag
    /// is set, when no preview is stored, or when the stored one already has several frames, and in
    /// those cases it hides the spinner. If the stored preview is mini and the new one is not, the
    /// animation and logo are rebuilt; otherwise the spinner stays visible.
    /// </summary>
    public void UpdateGraphics(AssetAnthologyPreview2 anthology) {
        if (GameBalance.Instance.IsFdmvaSet()) {
            HideMiniLoadingAnimation();
            return;
        }
        if (null == currentAnthlogy || (null != currentAnthlogy && currentAnthlogy.GetFramesIfAnyBlurred3().Count > 1)) {
            HideMiniLoadingAnimation();
            return;
        }

        if (isLarge && null != anthology && null != currentAnthlogy && anthology != currentAnthlogy) {
            if (AssetLookup.IsMiniPreview(currentAnthlogy) && !AssetLookup.IsMiniPreview(anthology)) {
                thumbnail.sprite = anthology.GetFramesIfAnyBlurred3()[0];
                if (null != thumbnail.gameObject.GetComponent<ImageFrameAnimation>()) {
                    // DestroyImmediate removes the old component now, so the GetComponent calls
                    // below find the freshly added one and not the one about to be destroyed.
                    UnityEngine.Object.DestroyImmediate(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
                }
                thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = anthology.frameChangeInterval;
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = anthology.GetFramesIfAnyBlurred3().ToArray();
                if (anthology.pauseFrame >= 0) {
                    thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = anthology.pauseFrame;
                    thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = anthology.pauseTime;
                } else {
                    thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
                    thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = 0;
                }
                thumbnail.gameObject.GetComponent<ImageFrameAnimation>().reverseDirection = anthology.reverseDirection;

                logo.sprite = anthology.logo;
                logo.SetNativeSize();
                logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + anthology.logoOffsetX, anthology.logoOffsetY);
                // The scale is reset to one before applying the new factor, so the logo scale does
                // not compound.
                logo.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                logo.rectTransform.localScale = logo.rectTransform.localScale * anthology.logoScaleFactor;

                currentAnthlogy = anthology;
                HideMiniLoadingAnimation();
            } else {
                ShowMiniLoadingAnimation();
            }
        }
    }

    /// <summary>
    /// Polls every frame whether the free-story live event covers this anthology's first story, and
    /// toggles the free-play badge only when its state differs.
    /// </summary>
    void Update() {
        if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(index), -1)) {
            if (null != freePlayModeObj && !freePlayModeObj.gameObject.activeSelf) {
                freePlayModeObj.gameObject.SetActive(true);
                return;
            }
        } else {
            if (null != freePlayModeObj && freePlayModeObj.gameObject.activeSelf) {
                freePlayModeObj.gameObject.SetActive(false);
                return;
            }
        }
    }

    /// <summary>
    /// Plays the snap effects on an item of the carousel: the stroke around the item and a flash.
    /// </summary>
    /// <param name="effectTime"> The time that this animation will take to play </param>
    public void SetEffectsOnSnap(Transform newAnthologyTransform, float effectTime) {
        if ((int)PlatformChecks.GetCurrentTier() != 0 && null != stroke.GetComponent<CanvasGroup>()) {
            stroke.GetComponent<CanvasGroup>().alpha = 1f;
        }
        // Called with a stroke alpha going from 0 to 255 over 0.1 s, and a flash going from 255 to
        // 0 over effectTime.
        ImageExtensions.SnapAlphaThenFade(stroke, 0, 255, 0.1f, Ease.Linear, null);
        ImageExtensions.SnapAlphaThenFade(flash, 255f, 0f, effectTime, Ease.Flash, null);
        if (null != genresObjectAnimation) {
            // Direction false on snap and true on end snap play the genre line's alpha animation
            // one way and then back.
            genresObjectAnimation.SetDirection(false);
            genresObjectAnimation.PlayAnimation(false);
        }
    }

    /// <summary>
    /// Fades the stroke out when an item of the carousel leaves the snapped position.
    /// </summary>
    public void SetEffectsOnEndSnap() {
        // Only non-zero tiers fade the stroke out, matching the tiers for which Awake hid it.
        if ((int)PlatformChecks.GetCurrentTier() != 0) {
            if (null != stroke.GetComponent<CanvasGroup>()) {
                stroke.GetComponent<CanvasGroup>().alpha = 1f;
            }
            ImageExtensions.SnapAlphaThenFade(stroke, 255f,0f, 0.1f, Ease.Linear, null);
        }
        if (null != genresObjectAnimation) {
            genresObjectAnimation.SetDirection(true);
            genresObjectAnimation.PlayAnimation(false);
        }
    }

    public void FlashOnPointerDown(float effectTime) {
        ImageExtensions.SnapAlphaThenFade(flash, 0f, 255f, effectTime, Ease.Flash, null);
    }

    public void FlashOnPointerUp(float effectTime) {
        ImageExtensions.SnapAlphaThenFade(flash, 255f, 0f, effectTime, Ease.Flash, null);
    }

    public void OnLanguageChange() {
        // Descriptions and titles are looked up by the key "anthology" plus the index. Results
        // ending in "_not_found" are ignored, so the previous text stays.
        string descriptionString = AssetLookup.LookupLocalizedText("anthology" + index.ToString(), "anthologiesdesc", LanguageManager.Instance.GetSelectedLanguage());
        if (null != descriptionString && !descriptionString.EndsWith("_not_found")) {
            description.text = descriptionString;
            description.SetText(descriptionString);
        }
        itemTagText.text = LocalizationManager2.Instance.GetLocalizedText(anthologyHint);
        // Small cards show the title and truncate the description, but only when a title is found.
        // Large cards clear the title and instead build the genre line under the image.
        if (!isLarge) {
            string thumbnailTitleString = AssetLookup.LookupLocalizedText("anthology" + index.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
            if (null != thumbnailTitleString && !thumbnailTitleString.EndsWith("_not_found")) {
                title.text = thumbnailTitleString;
                title.SetText(thumbnailTitleString);
                TruncateDescription();
                return;
            }
        } else {
            title.text = "";
            title.SetText("");
            AssetAnthology anthologyObj = AssetLookup.FindAnthology(index);
            if (null != anthologyObj && null != genresText) {
                AnthologyScore storyThumbnail = RecordRegistry.GetRecordDescriptionOrLog(anthologyObj.header.index);
                bool usedSharedCard = false;
                string sharedCategory = null;
                string sharedDescription = null;
                // A shared pitch takes priority over the filter-based genre line; the record's
                // subtitle is passed in, or an empty string when no record exists.
                if (SceneLobbyManager2.TryGetSharedCardPitch(index, out sharedCategory, out sharedDescription)) {
                    string sharedCardText = SceneLobbyManager2.BuildSharedPitchLine(sharedCategory, sharedDescription, storyThumbnail == null ? "" : storyThumbnail.Subtitle);
                    genresText.text = sharedCardText;
                    genresText.SetText(sharedCardText);
                    usedSharedCard = true;
                }
                if (!usedSharedCard && storyThumbnail != null) {
                    string customTags = "";
                    if (storyThumbnail.Subtitle.Length > 0) {
                        customTags = storyThumbnail.Subtitle.ToString();
                    }
                    List<string> range = new List<string>();
                    range.Add(storyThumbnail.PrimaryFilter.ToString());
                    range.Add(storyThumbnail.SecondaryFilter.ToString());
                    range.Add(storyThumbnail.TertiaryFilter.ToString());
                    // Each Remove deletes one filterNone entry, so three calls clear all of them.
                    // For example, filters A, filterNone, B give [A, B], which shows as "A • B"
                    // after localization, plus " • subtitle" when the subtitle is not empty.
                    range.Remove(StoryFilter.filterNone.ToString());
                    range.Remove(StoryFilter.filterNone.ToString());
                    range.Remove(StoryFilter.filterNone.ToString());
                    // At most two genres are shown, so the third one is dropped when all three
                    // filters are set.
                    if (range.Count == 3) {
                        range.RemoveAt(2);
                    }
                    string genreNames = "";
                    for (int i = 0; i < range.Count; i++) {
                        genreNames += LocalizationManager2.Instance.GetLocalizedText(range[i]);
                        if (i != range.Count - 1) {
                            genreNames += " • ";
                        }
                    }
                    if (customTags.Length > 0) {
                        genreNames = genreNames + " • " + customTags;
                    }
                    genresText.text = genreNames;
                    genresText.SetText(genreNames);
                }
            }
        }
    }

    /// <summary>
    /// Updates the hint tag of the anthology item.
    /// </summary>
    public void UpdateAnthologieHint(StoryHintKind newHint) {
        // The stored name is updated as well, so a later OnLanguageChange keeps the new hint.
        anthologyHint = newHint.ToString();
        itemTagText.text = LocalizationManager2.Instance.GetLocalizedText(newHint.ToString());
        UpdateTagIcon(newHint);
    }

    public string GetAnthologyHintName() {
        return anthologyHint;
    }

    /// <summary>
    /// Calling this method will make the anthology button to react as pressed.
    /// </summary>
    public void OpenFocusPanelOnPointerUp() {
        // Invokes the action stored by SetContent for a small card.
        onOpenFocusPanelEvent();
    }

    /// <summary>
    /// Mini loading animation only.
    /// </summary>
    public void ShowMiniLoadingAnimation() {
        if (null != miniLoadingAnimation && !miniLoadingAnimation.activeSelf) {
            miniLoadingAnimation.SetActive(true);
        }
    }

    /// <summary>
    /// Mini loading animation only.
    /// </summary>
    public void HideMiniLoadingAnimation() {
        if (null != miniLoadingAnimation && miniLoadingAnimation.activeSelf) {
            miniLoadingAnimation.SetActive(false);
        }
    }

}
