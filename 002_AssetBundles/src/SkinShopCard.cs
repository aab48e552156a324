/*
 * Drives one skin shop card. SetContent fills the plate art, name, preview, order number, info
 * rows, price, owned state and discount badge from an ItemData; clicks hand that item to the
 * stored callback or open an info popup. Each frame, Update runs the name swap animation and, for
 * timed items, refreshes the countdown once per second. When a collection title exists,
 * FitCardNamePlate measures both texts, turns auto sizing off and starts a six-phase cycle;
 * ApplyStatePostAnimator rebuilds the text on each phase change and ApplyCyclingPreview moves and
 * fades each glyph from a vertex snapshot. The number of visible info rows sets the container's
 * lift and scale and how far the rows button extends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkinShopCard : MonoBehaviour
{
    public GameObject thumbnailTimed;
    public GameObject thumbnailRegular;
    public Image preview;
    public TextMeshProUGUI orderNumberText;
    public GameObject namePlateTimed;
    public GameObject namePlateRegular;
    public TextMeshProUGUI nameText;
    public GameObject timerGroup;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI infoText;
    // Information window rows.
    public GameObject infoRowTitle;
    public TextMeshProUGUI infoTitleText;
    public Image infoTitleIcon;
    public Sprite[] infoRarityIcons;
    public GameObject infoRowUnlock;
    public TextMeshProUGUI infoUnlockText;
    public GameObject infoUnlockIconKey;
    public GameObject infoUnlockIconLock;
    public GameObject infoRowBonus;
    public TextMeshProUGUI infoBonusText;
    public GameObject infoRowLoveInterest;
    public UnityEngine.UI.Button infoRowsButton;
    public UnityEngine.UI.Button infoIconButton;
    public GameObject infoIcon;
    public TextMeshProUGUI infoLoveInterestText;
    public RectTransform infoRowsRect;
    /// <summary>
    /// Added to the authored anchored Y when three or more info rows are visible; zero leaves the
    /// rows in place.
    /// </summary>
    public float infoRowsThreeRowsLiftY = 0f;
    private float infoRowsRectOrigY;       // anchored Y as authored
    /// <summary>
    /// Set on the first layout pass, so the authored Y and width are read only once, before this
    /// class has moved or resized the container.
    /// </summary>
    private bool infoRowsOrigCaptured;
    /// <summary>
    /// With all four rows visible, Y becomes the authored Y plus this value, replacing the
    /// three-row lift rather than adding to it.
    /// </summary>
    public float infoRowsFourRowsLiftY = 0f;
    // Scale of the info rows when all four are shown, so they fit. 1 = unchanged.
    // Applied as a uniform scale on the rows container plus a compensating width.
    public float infoRowsFourRowsScale = 0.83f;
    /// <summary>
    /// Holds the authored sizeDelta.x, the container's width, which the four-row path divides by
    /// the scale.
    /// </summary>
    private float infoRowsRectOrigX;
    public GameObject buttonBuy;
    public TextMeshProUGUI costText;
    public GameObject linkIcon;
    public GameObject discountBadge;
    public TextMeshProUGUI discountText;
    public GameObject buttonOwned;
    public TextMeshProUGUI ownedText;
    public GameObject linkIconOwned;
    public Color orderNumberTimedColor = Color.white;
    public Color orderNumberRegularColor = Color.white;

    /// <summary>
    /// Seconds between countdown refreshes in Update.
    /// </summary>
    private const float TIMER_UPDATE_INTERVAL = 1f;
    /// <summary>
    /// Phase lengths in seconds. The cycle in GetContentSlotsSize repeats every 6.2 seconds, which
    /// equals 3 + 0.3 + 0.3 + 2 + 0.3 + 0.3, so changing any of these means changing that literal
    /// too.
    /// </summary>
    private const float NAME_SWAP_HOLD_SEC = 3f;
    private const float NAME_SWAP_ALT_HOLD_SEC = 2f;
    private const float NAME_SWAP_SLIDE_SEC = 0.3f;
    /// <summary>
    /// Fraction of a slide phase by which the last glyph starts after the first, and also the
    /// length of each glyph's own move and fade, so together the glyphs fill the whole phase.
    /// </summary>
    private const float NAME_SWAP_WAVE_SPREAD = 0.5f;
    /// <summary>
    /// Vertical travel as a fraction of the font size; for example, a 40 point name moves 10 units.
    /// </summary>
    private const float NAME_SWAP_SLIDE_DISTANCE = 0.25f;
    /// <summary>
    /// Name and title are passed through TruncateWithSuffix with this length and the ellipsis
    /// before they are sized.
    /// </summary>
    private const int NAME_MAX_LENGTH = 30;
    private const string NAME_ELLIPSIS = "...";

    private ItemData currentData;
    private Action<ItemData> onClickCallback;
    /// <summary>
    /// Seconds since the last countdown refresh.
    /// </summary>
    private float timer;

    /// <summary>True while the name plate alternates between the item name and its collection title.</summary>
    private bool isStateCycleAnimationActive;
    /// <summary>
    /// Auto-sized font size of the item name, measured once per SetContent and reused while auto
    /// sizing is off.
    /// </summary>
    private float cycleFontSize;
    /// <summary>
    /// Same measurement for the collection title, used in states 2 to 4.
    /// </summary>
    private float fontSizeAligned;
    // Vertex positions of the current name text before any slide offset.
    private TMPro.TMP_MeshInfo[] cycleVertexOffsets;
    private bool cycleColorsCaptured;
    private string cycleText = "";
    private string cycleAltText = "";
    /// <summary>
    /// -1 matches no state, so the first ApplyStatePostAnimator call after FitCardNamePlate always
    /// rebuilds the text.
    /// </summary>
    private int lastAppliedState = -1;
    /// <summary>
    /// Name colour read once from the text component; every rebuild restores it.
    /// </summary>
    private Color cycleOrigColor = Color.white;

    /// <summary>
    /// Counts the active info rows and positions the container from the authored baseline, so
    /// repeated calls never stack offsets. It must run after the rows' visibility has been set.
    /// </summary>
    private void UpdateInfoRowsLayout()
    {
        try
        {
            if (null == infoRowsRect)
                return;

            // Capture the authored geometry once (before any runtime changes) so we can
            // restore or adjust it relative to the same baseline every time.
            if (!infoRowsOrigCaptured)
            {
                infoRowsRectOrigY = infoRowsRect.anchoredPosition.y;
                infoRowsRectOrigX = infoRowsRect.sizeDelta.x;
                infoRowsOrigCaptured = true;
            }

            // Rows not assigned in the inspector count as hidden.
            int visibleRows = 0;
            if (null != infoRowTitle && infoRowTitle.activeSelf) visibleRows++;
            if (null != infoRowUnlock && infoRowUnlock.activeSelf) visibleRows++;
            if (null != infoRowBonus && infoRowBonus.activeSelf) visibleRows++;
            if (null != infoRowLoveInterest && infoRowLoveInterest.activeSelf) visibleRows++;

            // Lift the rows when three or more are shown; fewer rows keep the
            // original position.
            float lift = (visibleRows >= 3) ? infoRowsThreeRowsLiftY : 0f;
            infoRowsRect.anchoredPosition = new Vector2(
                infoRowsRect.anchoredPosition.x,
                infoRowsRectOrigY + lift);

            // With four rows this overrides the Y just set; with fewer rows it restores scale,
            // width and the button's bottom edge.
            ApplyFourRowsLayout(visibleRows >= 4);
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    // 4-row arrangement: scale the rows container so it fits and move the rows button
    // below the last row. Restores the original geometry for 3 rows or fewer.
    private void ApplyFourRowsLayout(bool fourRows)
    {
        // A scale of zero or below falls back to 1, which also keeps the width division below from
        // dividing by zero.
        float scale = (fourRows && infoRowsFourRowsScale > 0f) ? infoRowsFourRowsScale : 1f;

        // Rows container: uniform scale, plus a compensating width so the scaled
        // container keeps its original width.
        infoRowsRect.localScale = new Vector3(scale, scale, 1f);
        // Example: an authored width of 400 at scale 0.83 becomes about 481.9, which renders about
        // 400 wide once scaled.
        infoRowsRect.sizeDelta = new Vector2(infoRowsRectOrigX / scale, infoRowsRect.sizeDelta.y);
        if (fourRows)
            infoRowsRect.anchoredPosition = new Vector2(infoRowsRect.anchoredPosition.x, infoRowsRectOrigY + infoRowsFourRowsLiftY);

        // Rows button: in 4-row mode extend its bottom edge by one row height plus
        // the group spacing; otherwise reset it.
        if (null != infoRowsButton)
        {
            var btnRect = infoRowsButton.GetComponent<RectTransform>();
            float belowRow = 0f;
            // Example: a 40-unit row with spacing 8 gives offsetMin.y of -48. Without four rows
            // the value stays 0, so the bottom edge is set to 0, not back to a stored value.
            if (fourRows && null != infoRowLoveInterest)
            {
                var rowRect = infoRowLoveInterest.GetComponent<RectTransform>();
                var lo = infoRowsRect.GetComponent<UnityEngine.UI.VerticalLayoutGroup>();
                belowRow = (null != rowRect ? rowRect.sizeDelta.y : 0f) + (null != lo ? lo.spacing : 0f);
            }
            if (null != btnRect)
                btnRect.offsetMin = new Vector2(btnRect.offsetMin.x, -belowRow);
        }
    }

    /// <summary>
    /// Runs the name swap every frame. Only timed items go on to count toward one second and
    /// refresh the countdown.
    /// </summary>
    void Update()
    {
        GetContentSlotsSize();
        if (null == currentData || false == currentData.IsNew)
            return;

        timer += Time.deltaTime;
        if (timer >= TIMER_UPDATE_INTERVAL)
        {
            timer = 0;
            RefreshTimerText();
        }
    }

    private void RefreshTimerText()
    {
        if (null == currentData || null == timerText || !currentData.IsNew)
            return;

        // Remaining time is the item's expiry minus server time, clamped at zero so an expired
        // item shows a zero countdown.
        long remaining = currentData.ExpiryTicks - Account.Instance2.GetServerTime();
        if (remaining < 0)
            remaining = 0;
        // An expired item that is not yet owned loses its buy button here.
        if (remaining <= 0 && !currentData.IsLocked && null != buttonBuy)
            buttonBuy.SetActive(false);

        // At 86400 and above, days are shown and the last flag is off; below that the flags swap.
        // For example, 90000 passes (90000, true, false) and 3600 passes (3600, false, true).
        bool showDays = remaining >= 86400;
        timerText.SetText(GameUtils.FormatDurationWithDays((int)remaining, showDays, !showDays));
    }

    /// <summary>
    /// Applies one phase of the name cycle. States 2 to 4 show the title at its measured size; the
    /// others show the name. The text is rebuilt and the mesh snapshotted only when the phase
    /// changes, because a rebuild every frame would discard the glyph offsets. The holds, states 0
    /// and 3, leave the rebuilt mesh alone; states 1 and 4 slide out and states 2 and 5 slide in,
    /// with progress t.
    /// </summary>
    private void ApplyStatePostAnimator(int state, float t)
    {
        try
        {
            if (state != lastAppliedState)
            {
                lastAppliedState = state;
                bool showAlternate = state >= 2 && state <= 4;
                nameText.color = cycleOrigColor;
                nameText.fontSize = showAlternate
                    ? fontSizeAligned
                    : cycleFontSize;
                nameText.SetText(showAlternate ? cycleAltText : cycleText);
                nameText.ForceMeshUpdate(true, true);
                // This snapshot is the unshifted baseline that ApplyCyclingPreview adds offsets to
                // on every frame.
                cycleVertexOffsets = nameText.textInfo.CopyMeshInfoVertexData();
            }

            if (state == 0 || state == 3)
                return;
            bool slideOut = state == 1 || state == 4;
            ApplyCyclingPreview(Mathf.Clamp01(t), slideOut);
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    /// <summary>Chooses the timed vs standard plate art, order number and name,
    /// shows/hides the preview and timer, fills the info rows, price, owned state
    /// and discount badge, and refreshes the countdown.</summary>
    public void SetContent(ItemData data, int orderNumber, bool linked, Action<ItemData> cb)
    {
        // Data and callback are stored before the null check, so a null item stops clicks from
        // acting while the visuals keep their previous content.
        currentData = data;
        onClickCallback = cb;
        if (currentData == null) return;

        try
        {
            if (null != thumbnailTimed)
                thumbnailTimed.SetActive(currentData.IsNew);
            if (null != thumbnailRegular)
                thumbnailRegular.SetActive(!currentData.IsNew);
            if (null != namePlateTimed)
                namePlateTimed.SetActive(currentData.IsNew);
            if (null != namePlateRegular)
                namePlateRegular.SetActive(!currentData.IsNew);

            if (null != preview)
            {
                preview.sprite = currentData.Icon;
                if (null != currentData.Icon)
                    preview.SetNativeSize();
                preview.gameObject.SetActive(null != currentData.Icon);
            }

            if (null != orderNumberText)
            {
                orderNumberText.SetText(orderNumber.ToString());
                orderNumberText.color = currentData.IsNew
                    ? orderNumberTimedColor
                    : orderNumberRegularColor;
            }

            if (null != nameText)
            {
                nameText.SetText(CardRepository.GetCharacterTitle(currentData.DisplayName, currentData.GroupId));
            }

            // Rewrites the name set just above, truncating it and starting the name swap when a
            // collection title exists.
            FitCardNamePlate();

            if (null != infoText)
            {
                infoText.SetText(CardRepository.GetSummaryText(currentData));
            }

            // Fills the info rows, then lays them out according to how many are visible.
            ReprocessGradeScreeningBlueprint();
            if (null != timerGroup)
                timerGroup.SetActive(currentData.IsNew);
            // Presetting the timer to the interval makes the next Update refresh again at once, on
            // top of the direct refresh here.
            timer = TIMER_UPDATE_INTERVAL;
            RefreshTimerText();

            if (null != buttonBuy)
                buttonBuy.SetActive(!currentData.IsLocked);
            if (null != buttonOwned)
                buttonOwned.SetActive(currentData.IsLocked);

            if (null != costText)
                costText.SetText(CardRepository.GetCostText(currentData));

            if (null != ownedText)
            {
                // A missing label leaves the owned text empty.
                var ownedLabel = CardRepository.GetTextOrNull("skinshopowned");
                ownedText.SetText(ownedLabel != null ? ownedLabel : "");
            }

            // Discount badge: only for items not owned, with a discount, unless suppressed.
            bool hasDiscount = !currentData.IsLocked && CardRepository.IsFreeWithToken(currentData);
            if (null != discountBadge)
                discountBadge.SetActive(
                    !currentData.IsLocked && currentData.Quantity > 0 && !hasDiscount);

            if (null != discountText)
            {
                // Quantity is shown as the percentage, so 20 gives -20%. The text is set even when
                // the badge is hidden.
                discountText.SetText("-" + currentData.Quantity + "%");
            }

            if (null != linkIcon)
                linkIcon.SetActive(linked);
            if (null != linkIconOwned)
                linkIconOwned.SetActive(linked);
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    /// <summary>
    /// Hands the current item to the callback from SetContent. It does nothing before content is
    /// set or when no callback was given.
    /// </summary>
    public void OnButtonClick()
    {
        if (null == currentData || null == onClickCallback)
            return;
        onClickCallback.Invoke(currentData);
    }

    /// <summary>Shows the item's info popup; skipped when its texts are missing.</summary>
    public void OnInfoRowsClick()
    {
        try
        {
            if (null == currentData)
                return;
            string title = CardRepository.GetInfoTitle(currentData);
            string description = CardRepository.GetShopInfoText(currentData);
            // If either text is null or empty, the popup is skipped and only the item's
            // Description is logged.
            if (null == title || 0 == title.Length
                || null == description || 0 == description.Length)
            {
                GameUtils.LogDebugIfEnabled("[SkinShop] info popup skipped, texts not imported: " + currentData.Description);
                return;
            }
            // The font size is chosen from the description, then passed with a localized OK label
            // to the generic popup.
            int size = CardRepository.GetInfoFontSize(description);
            CommonUserInterface.Instance.ShowGenericPopup(title, description,
                LocalizationManager2.Instance.GetLocalizedText("ok"),
                UiScreenId.popupSkinShopInfo, 0f, size);
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    /// <summary>
    /// Finds the size that auto sizing picks for a text by turning auto sizing on, setting the text
    /// and forcing a mesh rebuild, then reading fontSize. It leaves auto sizing on and the text
    /// set, so the caller must restore both.
    /// </summary>
    private float ComputeNameChoiceAutoUnit(string text)
    {
        nameText.enableAutoSizing = true;
        nameText.SetText(text);
        nameText.ForceMeshUpdate(true, true);
        return nameText.fontSize;
    }

    /// <summary>Title, unlock row, bonus row and love-interest lines of the info panel.</summary>
    private void ReprocessGradeScreeningBlueprint()
    {
        try
        {
            if (null != infoTitleText)
                infoTitleText.SetText(CardRepository.GetLookName(currentData));
            // Rarity icon, only when the level maps to a sprite.
            if (null != infoTitleIcon && null != infoRarityIcons &&
                currentData.Level >= 0 &&
                currentData.Level < infoRarityIcons.Length &&
                null != infoRarityIcons[currentData.Level])
            {
                infoTitleIcon.sprite = infoRarityIcons[currentData.Level];
            }
            // The title row is always shown. A level outside infoRarityIcons, or a null sprite,
            // keeps the icon's previous sprite.
            if (null != infoRowTitle)
                infoRowTitle.SetActive(true);
            // Unlock row: key icon when favorite, lock icon otherwise.
            string unlockStr = CardRepository.GetUnlockText(currentData);
            // Only a null text hides a row; an empty string still shows it.
            if (null != infoRowUnlock)
                infoRowUnlock.SetActive(null != unlockStr);
            if (null != unlockStr && null != infoUnlockText)
                infoUnlockText.SetText(unlockStr);
            // The key and lock icons follow IsFavorite even when the unlock row is hidden.
            if (null != infoUnlockIconKey)
                infoUnlockIconKey.SetActive(currentData.IsFavorite);
            if (null != infoUnlockIconLock)
                infoUnlockIconLock.SetActive(!currentData.IsFavorite);

            string bonusStr = CardRepository.GetBonusText(currentData);
            if (null != infoRowBonus)
                infoRowBonus.SetActive(null != bonusStr);
            if (null != bonusStr && null != infoBonusText)
                infoBonusText.SetText(bonusStr);

            // Love interest row: shown only when defined, else hidden.
            string loveInterestStr = CardRepository.GetRequirementText(currentData);
            if (null != infoRowLoveInterest)
                infoRowLoveInterest.SetActive(null != loveInterestStr);
            if (null != loveInterestStr && null != infoLoveInterestText)
                infoLoveInterestText.SetText(loveInterestStr);
            // Runs last because it counts the activeSelf states set above.
            UpdateInfoRowsLayout();
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    /// <summary>Prepares the name plate. When a collection title exists, both texts are sized
    /// once and the name/title swap cycle starts; otherwise the name is auto-sized.</summary>
    private void FitCardNamePlate()
    {
        // The cycle is reset first so that a card whose new item has no title stops animating; the
        // -1 forces a rebuild when the cycle restarts.
        isStateCycleAnimationActive = false;
        lastAppliedState = -1;
        if (null == nameText || null == currentData)
            return;
        try
        {
            var displayName = GameUtils.TruncateWithSuffix(
                CardRepository.GetCharacterTitle(currentData.DisplayName, currentData.GroupId),
                NAME_MAX_LENGTH, NAME_ELLIPSIS);
            var altName = AssetLookup.LookupLocalizedText("anthology" + currentData.GroupId.ToString(),
                "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
            // The colour is read only on the first call, before any cycle has run, and is reused
            // for every later item.
            if (!cycleColorsCaptured)
            {
                cycleOrigColor = nameText.color;
                cycleColorsCaptured = true;
            }

            nameText.color = cycleOrigColor;
            // No title, an empty title or a lookup result ending in _not_found leaves a plain
            // auto-sized name with no cycle.
            if (null == altName || altName.Length == 0 ||
                altName.EndsWith("_not_found"))
            {
                nameText.enableAutoSizing = true;
                nameText.SetText(displayName);
                return;
            }

            cycleText = displayName;
            cycleAltText = GameUtils.TruncateWithSuffix(altName, NAME_MAX_LENGTH, NAME_ELLIPSIS);
            cycleFontSize = ComputeNameChoiceAutoUnit(cycleText);
            fontSizeAligned = ComputeNameChoiceAutoUnit(cycleAltText);
            // Auto sizing is turned off after measuring so that the per-state font sizes set by
            // ApplyStatePostAnimator stick.
            nameText.enableAutoSizing = false;
            nameText.fontSize = cycleFontSize;
            isStateCycleAnimationActive = true;
            // Shows the name immediately instead of waiting for the next Update.
            ApplyStatePostAnimator(0, 0.0f);
        }
        catch (Exception err)
        {
            GameUtils.LogException3(err);
        }
    }

    // Name swap cycle: hold name, slide name out, slide title in, hold title,
    // slide title out, slide name in.
    private void GetContentSlotsSize()
    {
        if (false == isStateCycleAnimationActive || null == nameText)
            return;

        // The phase comes from Time.time minus SkinShopItem.nameSwapEpoch rather than from a
        // per-card clock, so cards that read the same epoch are in the same phase.
        float t_elapsed = Time.time - SkinShopItem.nameSwapEpoch;
        float t = Mathf.Repeat(t_elapsed, 6.2f);

        int r_mode = 0;
        float mixFloat = 0.0f;
        // Example: t = 3.45 falls in state 2 with progress (3.45 - 3 - 0.3) / 0.3 = 0.5, and t =
        // 6.05 falls in state 5 with progress 0.5. The holds keep progress 0.
        if (t < NAME_SWAP_HOLD_SEC)
        {
            r_mode = 0;
        }
        else if (t < NAME_SWAP_HOLD_SEC + NAME_SWAP_SLIDE_SEC)
        {
            r_mode = 1;
            mixFloat = (t - NAME_SWAP_HOLD_SEC) / NAME_SWAP_SLIDE_SEC;
        }
        else if (t < NAME_SWAP_HOLD_SEC + 2f * NAME_SWAP_SLIDE_SEC)
        {
            r_mode = 2;
            mixFloat = (t - NAME_SWAP_HOLD_SEC - NAME_SWAP_SLIDE_SEC) / NAME_SWAP_SLIDE_SEC;
        }
        else if (t < NAME_SWAP_HOLD_SEC + 2f * NAME_SWAP_SLIDE_SEC + NAME_SWAP_ALT_HOLD_SEC)
        {
            r_mode = 3;
        }
        else if (t < NAME_SWAP_HOLD_SEC + 3f * NAME_SWAP_SLIDE_SEC + NAME_SWAP_ALT_HOLD_SEC)
        {
            r_mode = 4;
            mixFloat = (t - NAME_SWAP_HOLD_SEC - 2f * NAME_SWAP_SLIDE_SEC - NAME_SWAP_ALT_HOLD_SEC) / NAME_SWAP_SLIDE_SEC;
        }
        else
        {
            r_mode = 5;
            mixFloat = (t - NAME_SWAP_HOLD_SEC - 3f * NAME_SWAP_SLIDE_SEC - NAME_SWAP_ALT_HOLD_SEC) / NAME_SWAP_SLIDE_SEC;
        }

        ApplyStatePostAnimator(r_mode, mixFloat);
    }

    /// <summary>
    /// Moves and fades each visible glyph from the snapshot taken at the last phase change, so
    /// offsets never build up across frames. With no snapshot it does nothing.
    /// </summary>
    private void ApplyCyclingPreview(float t, bool reverse)
    {
        if (cycleVertexOffsets == null)
            return;

        TMPro.TMP_TextInfo textInfo = nameText.textInfo;
        int visibleCount = textInfo.characterCount;
        float slideDistance = nameText.fontSize * NAME_SWAP_SLIDE_DISTANCE;
        for (int i = 0; i < visibleCount; i++)
        {
            TMPro.TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
            if (!charInfo.isVisible)
                continue;

            // Glyph i starts i/(n-1)*0.5 into the phase and finishes 0.5 later, where n counts
            // every character, invisible ones included. So the first glyph runs from t 0 to 0.5
            // and the last from 0.5 to 1. For example, with 5 characters glyph 2 starts at 0.25
            // and is halfway at t 0.5. A single character has no delay.
            float delay = visibleCount > 1 ? (float)i / (visibleCount - 1) * NAME_SWAP_WAVE_SPREAD : 0f;
            float localT = Mathf.Clamp01((t - delay) / NAME_SWAP_WAVE_SPREAD);
            float forwardProgress = reverse ? (1f - localT) : localT;
            // Sliding in starts one slide distance below rest and rises while fading in; sliding
            // out rises from rest by the same distance while fading out.
            float scanOffsetInPixels = reverse ? localT * slideDistance : -(1f - localT) * slideDistance;
            int materialRefIdx = charInfo.materialReferenceIndex;
            int meshOffset = charInfo.vertexIndex;
            // Glyphs whose material has no snapshot entry are skipped.
            if (materialRefIdx < cycleVertexOffsets.Length &&
                cycleVertexOffsets[materialRefIdx].vertices != null)
            {
                Vector3[] refVertices = cycleVertexOffsets[materialRefIdx].vertices;
                Vector3[] meshVertices = textInfo.meshInfo[materialRefIdx].vertices;
                Color32[] meshColors = textInfo.meshInfo[materialRefIdx].colors32;
                // Each glyph is a quad of four vertices starting at vertexIndex. Only the alpha is
                // overwritten, so each vertex keeps its rebuilt RGB.
                for (int nVert = 0; nVert < 4; nVert++)
                {
                    meshVertices[meshOffset + nVert] = refVertices[meshOffset + nVert] +
                                                       new Vector3(0f, scanOffsetInPixels, 0f);
                    meshColors[meshOffset + nVert].a = (byte)(forwardProgress * 255f);
                }
            }
        }

        // Pushes only vertices and colours to the mesh, without regenerating the text, because
        // regenerating would undo the offsets.
        nameText.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices | TMP_VertexDataUpdateFlags.Colors32);
    }
}
