/*
 * Binds a card tile to a config id and keeps a selection flag and its border in step. Every bind
 * method sets cardId, the thumbnail, the value and gift labels and the rarity gem from lookup
 * singletons, then passes the scroll margin to itemHider and asks it to recheck. Deck binds also
 * seed isSelected from showSelected and wire the button to OnItemSelectPress, which flips the
 * flag, writes an add or a remove to Account.Instance2 and sets its IsPendingCommit. The Show,
 * Hide, ResetItem and SelectItem methods change only the flag and the border, never the account.
 * OnDestroy lets go of the frame animation's sprite references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Every serialized reference below except tradingFrameAnimation is used without a null check, so
/// each must be assigned on the prefab or a bind or selection call will throw.
/// </summary>
public class ContentCardItem : MonoBehaviour
{
    /// <summary>
    /// Only deck binds add a listener to it, and that listener calls OnItemSelectPress with the id
    /// captured by that bind.
    /// </summary>
    public Button onCardPressButton;
    /// <summary>
    /// Touched only in OnDestroy, which clears its Image sprite and its framesSD.
    /// </summary>
    public ImageFrameAnimation tradingFrameAnimation;
    public CanvasGroup canvasGroup;
	/// <summary>
	/// Holds -1 until the first bind. Every bind writes it before any lookup, so it names the card
	/// even if a later step throws. NonSerialized keeps Unity from saving it, so every instance
	/// starts at -1.
	/// </summary>
	[NonSerialized]public int cardId = -1;
    /// <summary>
    /// Every method that writes this flag also sets selectedBorder and its parent to the same
    /// value, so it mirrors what the player sees. HideInInspector hides it from the Inspector but
    /// leaves it public and serialized.
    /// </summary>
    [HideInInspector]
    public bool isSelected;
    /// <summary>
    /// Its upDownMargin is set just before the recheck call that ends each bind, so the check runs
    /// with the margin passed to that bind.
    /// </summary>
    [SerializeField]
    ItemHider itemHider;
    [SerializeField]
    Image cardThumb;
    [SerializeField]
    Image rarityGemImage;
    /// <summary>
    /// Written only on non-deck binds. A deck bind leaves in place the text from any earlier bind.
    /// </summary>
    [SerializeField]
    TextMeshProUGUI volumeText;
    /// <summary>
    /// Written only when a bind's count test passes. Otherwise it keeps its previous text, even on
    /// paths that show the container.
    /// </summary>
    [SerializeField]
    TextMeshProUGUI giftText;
    /// <summary>
    /// Set only on the sale path and the deck path. The non-sale, non-deck path leaves it as the
    /// previous bind left it.
    /// </summary>
    [SerializeField]
    GameObject volumeContainer;
    [SerializeField]
    GameObject giftContainer;
    /// <summary>
    /// Visible only when both it and its parent are active, which is why every state change sets
    /// both to the same value.
    /// </summary>
    [SerializeField]
    GameObject selectedBorder;
	/// <summary>
	/// Bind variant that reads the value text through FormatNextIndex and the rarity through
	/// ReadAlphaTexValue, then rechecks with UpdateCheckPosition. It returns true on every path, so
	/// the result says nothing about whether the lookups found the card.
	/// </summary>
	public bool BindCardContent1(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById1(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetOrCreateInstance().FormatNextIndex(cardConfigId);
            // A sale tile hides the value container and shows the gift one, although volumeText
            // was already written just above.
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(true);
            }
            else
            {
				// The count tested comes from FindStatByIdAlt and the count shown comes from
				// FindStatEntry. Example: a count of 2 passes the test and rewrites giftText,
				// while a count of 1 skips it. giftContainer ends hidden on both paths.
				var surplus = CardCarousel.GetSharedInstance().FindStatByIdAlt(cardConfigId).Count;
				if( surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            // Deck tiles hide the value container and show the gift container without writing
            // giftText.
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        // The rarity value from the record table goes straight to the sprite lookup with no range
        // check here.
        var rarity = JsonRecordTable.GetInstance().ReadAlphaTexValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        // Only deck tiles take a selection state here. Non-deck tiles keep whatever isSelected and
        // border they had before.
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            // The lambda captures cardConfigId, so a press reports this bind's id even if cardId
            // changes later.
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return true;
    }
	
    /// <summary>
    /// Marks the tile selected and shows the border and its parent. Account is never called, so
    /// nothing is recorded.
    /// </summary>
    public void ShowSelectedBorder2()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Selected on screen only. Account and IsPendingCommit are left untouched.
    /// </summary>
    public void ShowSelectedBorder1()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Clears the selected state and hides the border and its parent, with no Account call.
    /// </summary>
    public void HideSelectedBorder4()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Unselects on screen only. Nothing is removed from Account.
    /// </summary>
    public void HideSelectedBorder2()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets the flag and border to unselected, with no account write.
    /// </summary>
    public void HideSelectedBorder7()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only deselect. IsPendingCommit is left as it was.
    /// </summary>
    public void HideSelectedBorder12()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Hides the border and its parent and clears the flag, and nothing else.
    /// </summary>
    public void HideSelectedBorder1()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Unselects without calling RemoveWishedCard.
    /// </summary>
    public void HideSelectedBorder14()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Clears the flag and border only.
    /// </summary>
    public void HideSelectedBorder15()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only deselect, with no Account call.
    /// </summary>
    public void HideSelectedBorder6()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Hides the selection border and clears isSelected.
    /// </summary>
    public void HideSelectedBorder10()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Unselects on screen without touching the account.
    /// </summary>
    public void HideSelectedBorder11()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Returns the tile to unselected for reuse. Only the flag and border change; cardId, labels,
    /// sprites and button listeners stay as they were.
    /// </summary>
    public void ResetItem()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only select. Nothing is added to Account.
    /// </summary>
    public void ShowSelectedBorder8()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets the flag and the border to selected, with no account write.
    /// </summary>
    public void ShowSelectedBorder16()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Shows the border and its parent and sets isSelected.
    /// </summary>
    public void ShowSelectedBorder7()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Selects on screen only.
    /// </summary>
    public void ShowSelectedBorder10()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Marks the tile selected without calling AddRecentCard or AddWishedCard.
    /// </summary>
    public void ShowSelectedBorder13()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Comparing isSelected with true yields its current value, so the flag stays as it was. The
    /// account call follows that value: true calls AddWishedCard and false calls
    /// RemoveWishedCard. IsPendingCommit is then set to true and the border is redrawn from the
    /// same flag.
    /// </summary>
    public void ToggleCardSelection14(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// isSelected == true gives back the current flag unchanged. A selected tile calls
    /// AddRecentCard and an unselected one calls RemoveWishedCard, on every call, and then
    /// IsPendingCommit becomes true.
    /// </summary>
    public void ToggleCardSelection13(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// The flag keeps its value through the comparison with true. The add goes through
    /// AddRecentCard and the remove through RemoveWishedCard, and IsPendingCommit is set to false.
    /// </summary>
    public void ToggleCardSelection9(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Same steps as the variant just before: the flag is unchanged, AddRecentCard or
    /// RemoveWishedCard follows it, and IsPendingCommit ends false.
    /// </summary>
    public void ToggleCardSelection10(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// The flag is unchanged by the comparison. True calls AddWishedCard, false calls
    /// RemoveWishedCard, and IsPendingCommit is cleared to false.
    /// </summary>
    public void ToggleCardSelection4(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using FormatSortLabel, ReadColorDriftValue with GetItemQualityByRarity2 and
    /// UpdateCheckPosition1; it always returns false. A sale tile shows the value container and
    /// hides the gift one. Otherwise the gift container is shown on both paths, and the
    /// FindStatById count only decides whether giftText is rewritten from FindStatByIdAlt. Example:
    /// a count of 0 shows the container with its old text. Deck tiles hide the value container and
    /// show the gift one.
    /// </summary>
    public bool BindCardContent6(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById5(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetOrCreateInstance().FormatSortLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatById(cardConfigId).Count;
				if( surplus > 0)
				{
					giftText.text = CardCarousel.GetSharedInstance().FindStatByIdAlt(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.Instance.ReadColorDriftValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity2(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition1();
        return false;
    }
    /// <summary>
    /// Bind variant in which one FindStatByIdBis count both decides the gift counter's visibility
    /// and supplies its text. It returns true on every path. The value text comes from
    /// FormatSequenceLabel, the gem from ReadRarityInt through GetItemQualityByRarity, and
    /// itemHider is rechecked with CheckElementHeight.
    /// </summary>
    public bool SetContent(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.Instance.FormatSequenceLabel(cardConfigId);
            // A sale tile hides both containers, though volumeText was already written above.
            if(forSell)
            {
                volumeContainer.SetActive(false);
				giftContainer.SetActive(false);
            }
            else
            {
				
				// Example: a count of 3 writes "3" to giftText and shows the container, while a
				// count of 0 hides it and leaves giftText unchanged. The lookup runs twice, once
				// for the test and once for the text.
				var surplus = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            // Deck tiles in this variant hide both counters, and only the border below reflects
            // their state.
            volumeContainer.SetActive(false);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.Instance.ReadRarityInt(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.RemoveAllListeners();
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.CheckElementHeight();
        return true;
    }
    /// <summary>
    /// Selects on screen only, with no account write.
    /// </summary>
    public void ShowSelectedBorder3()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets isSelected and shows the border pair.
    /// </summary>
    public void ShowSelectedBorder12()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only select. IsPendingCommit is untouched.
    /// </summary>
    public void ShowSelectedBorder15()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Clears the flag and hides the border and its parent.
    /// </summary>
    public void HideSelectedBorder9()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Marks the tile selected without recording it.
    /// </summary>
    public void ShowSelectedBorder5()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flips isSelected, then adds through AddWishedCard when it becomes true or removes through
    /// RemoveWishedCard when it becomes false. IsPendingCommit is set to false, not true. Example:
    /// false becomes true and the id goes to AddWishedCard.
    /// </summary>
    public void ToggleCardSelection6(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using FormatPageLabel, ReadSearchMoreCount with GetItemQualityByRarity1 and
    /// UpdateCheckPosition; it always returns false. A sale tile hides both containers. For other
    /// non-deck tiles the gift container ends hidden whatever the FindCardEntry count, and a count
    /// above 1 only rewrites giftText from FindStatEntry. Deck tiles hide the value container and
    /// show the gift one.
    /// </summary>
    public bool BindCardContent14(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById9(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetDefaultInstance().FormatPageLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.GetSharedInstance().FindCardEntry(cardConfigId).Count;
				
				if( surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetInstance().ReadSearchMoreCount(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return false;
    }
    /// <summary>
    /// Variant using FormatSortLabel, ReadRarityInt with GetItemQualityByRarity2 and
    /// UpdateCheckPosition2; it always returns true. A sale tile shows the value container and
    /// hides the gift one. Otherwise a FindStatEntry count above 1 writes the count and hides the
    /// container, and a count of 1 or less shows it with its old text. Deck tiles hide both
    /// containers.
    /// </summary>
    public bool BindCardContent8(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById6(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.Instance.FormatSortLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
				giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatById(cardConfigId).Count;
				
				if( surplus > 1)
				{
					giftText.text = CardCarousel.GetInstance().FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.GetCreatedInstance().ReadRarityInt(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity2(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition2();
        return true;
    }
    /// <summary>
    /// Variant using FormatSequenceLabel, ReadCutsceneShowFlag as the rarity input and
    /// CheckElementHeight; it always returns false. A sale tile hides both containers. Otherwise a
    /// FindStatByIdAlt count above 0 writes the FindStatByIdBis count and hides the container, and
    /// a count of 0 shows it unchanged. Deck tiles show both containers, so the value container
    /// keeps text from an earlier bind.
    /// </summary>
    public bool BindCardContent18(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById9(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSingletonInstance().FormatSequenceLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindStatByIdAlt(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetLazyInstance().ReadCutsceneShowFlag(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.CheckElementHeight();
        return false;
    }
    /// <summary>
    /// Flips the flag, adds through AddWishedCard or removes through RemoveWishedCard to match
    /// it, and clears IsPendingCommit to false.
    /// </summary>
    public void ToggleCardSelection16(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using FormatNextIndex, ReadAlphaTexValue with GetItemQualityByRarity and
    /// UpdateCheckPosition2; it always returns false. A sale tile hides both containers. Otherwise
    /// the FindStatByIdThird count must exceed 1 to show the container, with text from
    /// FindCardById: a count of 1 hides it, and a count of 2 shows whatever FindCardById returns.
    /// Deck tiles show both containers.
    /// </summary>
    public bool BindCardContent16(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById6(cardConfigId);
        if (!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSharedInstance().FormatNextIndex(cardConfigId);
            if (forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindStatByIdBis(cardConfigId).Count;
				
				if (surplus > 1)
				{
					giftText.text = CardCarousel.GetInstance().FindCardById(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetDefaultInstance().ReadAlphaTexValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition2();
        return false;
    }
    /// <summary>
    /// Variant using GetCardTextureById3, FormatNextIndex, ReadSearchMoreCount and
    /// UpdateCheckPosition; it always returns true. A sale tile shows both containers. Otherwise
    /// the gift container ends hidden either way, and a FindStatByIdAlt count above 0 only rewrites
    /// giftText from FindCardEntry. Deck tiles hide the value container and show the gift one.
    /// </summary>
    public bool BindCardContent4(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById3(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.Instance.FormatNextIndex(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatByIdAlt(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.Instance.FindCardEntry(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetCachedInstance().ReadSearchMoreCount(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return true;
    }
    /// <summary>
    /// Display-only select, with no Account call.
    /// </summary>
    public void ShowSelectedBorder6()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById, FormatNextIndex, ReadAlphaTexValue and
    /// UpdateCheckPosition; it always returns false. Every non-deck path hides the gift container,
    /// and a sale tile hides the value container too. A FindStatByIdAlt count above 0 only rewrites
    /// giftText from FindStatById. Deck tiles show both containers.
    /// </summary>
    public bool BindCardContent10(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById(cardConfigId);
        if ( ! isDeckCard )
        {
            volumeText.text = JsonRecordTable.GetLazyInstance().FormatNextIndex(cardConfigId);
            if ( forSell )
            {
                
                volumeContainer.SetActive (false);
				
				giftContainer.SetActive (false);
                
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatByIdAlt(cardConfigId).Count;
				
				if (surplus > 0)
				{
					giftText.text = CardCarousel.Instance.FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetCreatedInstance().ReadAlphaTexValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if ( isDeckCard )
        {
            isSelected = showSelected;
            selectedBorder.SetActive (showSelected);
            selectedBorder.transform.parent.gameObject.SetActive (showSelected);
            onCardPressButton.onClick.AddListener (() => OnItemSelectPress (cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition ();
        return false;
    }
    /// <summary>
    /// Listener that deck binds attach to onCardPressButton. It flips isSelected and records the
    /// new state: true calls AddRecentCard and false calls RemoveWishedCard, each with the captured
    /// id. IsPendingCommit is set to true after either call. Example: a tile bound with
    /// showSelected=false goes to true on the first press and AddRecentCard runs; a second press
    /// returns it to false and RemoveWishedCard runs.
    /// </summary>
    public void OnItemSelectPress(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById4, FormatSequenceLabel, ReadColorDriftValue with
    /// GetItemQualityByRarity1 and UpdateCheckPosition2; it always returns true. A sale tile shows
    /// both containers. Otherwise a FindStatByIdThird count above 1 shows the container with the
    /// FindStatByIdBis count, and a count of 1 or less hides it. Deck tiles show the value
    /// container and hide the gift one.
    /// </summary>
    public bool BindCardContent7(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById4(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSharedInstance().FormatSequenceLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindStatByIdBis(cardConfigId).Count;
				
				if( surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.GetOrCreateInstance().ReadColorDriftValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition2();
        return true;
    }
    /// <summary>
    /// Flips the flag, records it through AddRecentCard or RemoveWishedCard, and sets
    /// IsPendingCommit to false.
    /// </summary>
    public void ToggleCardSelection5(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Drops the animation's sprite references when the tile is destroyed. The Image check uses
    /// Unity's overloaded equality, so a missing or destroyed Image is skipped. Any exception goes
    /// to GameUtils.LogException3 instead of escaping OnDestroy.
    /// </summary>
    void OnDestroy()
    {
        try {
            if ( null != this.tradingFrameAnimation )
            {
                if ( null != this.tradingFrameAnimation.GetComponent<Image>() )
                    this.tradingFrameAnimation.GetComponent<Image>().sprite = null;
                // Runs whenever the animation reference passes its check, even when it has no
                // Image.
                this.tradingFrameAnimation.framesSD = null;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    /// <summary>
    /// Flips isSelected, adds through AddWishedCard or removes through RemoveWishedCard, and
    /// leaves IsPendingCommit false.
    /// </summary>
    public void ToggleCardSelection8(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Same flip-and-record steps as the variant above: AddWishedCard on true, RemoveWishedCard
    /// on false, and IsPendingCommit false.
    /// </summary>
    public void ToggleCardSelection18(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets the selected flag and border only.
    /// </summary>
    public void ShowSelectedBorder14()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById4, FormatSortLabel, ReadCutsceneShowFlag and
    /// UpdateCheckPosition; it always returns true. A sale tile hides both containers. Otherwise
    /// the gift container is shown on both paths: a FindCardEntry count above 0 rewrites giftText
    /// from FindStatByIdThird, and a count of 0 leaves the old text. Deck tiles show both
    /// containers.
    /// </summary>
    public bool BindCardContent5(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById4(cardConfigId);
        if (!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetCreatedInstance().FormatSortLabel(cardConfigId);
            if (forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
                var surplus = CardCarousel.GetSharedInstance().FindCardEntry(cardConfigId).Count;
				
				if (surplus > 0)
				{
					giftText.text = CardCarousel.GetSharedInstance().FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetSharedInstance().ReadCutsceneShowFlag(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return true;
    }
    /// <summary>
    /// Variant using GetCardTextureById8, FormatSortLabel, ReadRarityInt and CheckElementHeight; it
    /// always returns false. A sale tile shows both containers. Otherwise the gift container ends
    /// hidden, and a FindCardById count above 1 only rewrites giftText from FindStatEntry. Deck
    /// tiles show the value container and hide the gift one.
    /// </summary>
    public bool BindCardContent12(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
		cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById8(cardConfigId);
        if (!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSingletonInstance().FormatSortLabel(cardConfigId);
            if (forSell)
            {
                volumeContainer.SetActive(true);
				giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindCardById(cardConfigId).Count;
				
				if (surplus > 1)
				{
					giftText.text = CardCarousel.GetInstance().FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.GetCreatedInstance().ReadRarityInt(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.CheckElementHeight();
        return false;
    }
    /// <summary>
    /// Variant using GetCardTextureById1, FormatNextIndex, ReadSearchMoreCount and
    /// UpdateCheckPosition; it always returns true. A sale tile hides both containers. Otherwise a
    /// FindStatByIdBis count above 1 shows the container with the FindStatByIdThird count, and a
    /// count of 0 or 1 hides it. Deck tiles hide the value container and show the gift one.
    /// </summary>
    public bool BindCardContent3(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById1(cardConfigId);
        if (!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetCachedInstance().FormatNextIndex(cardConfigId);
            if (forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindStatByIdBis(cardConfigId).Count;
				
				if (surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetSharedInstance().ReadSearchMoreCount(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return true;
    }
    /// <summary>
    /// Variant using GetCardTextureById8, FormatSortLabel, ReadCutsceneShowFlag and
    /// UpdateCheckPosition1; it always returns true. A sale tile shows both containers. Otherwise
    /// the gift container ends hidden, and a FindStatById count above 1 only rewrites giftText from
    /// FindStatEntry. Deck tiles show both containers.
    /// </summary>
    public bool BindCardContent13(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById8(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSingletonInstance().FormatSortLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatById(cardConfigId).Count;
				
				if( surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetSingletonInstance().ReadCutsceneShowFlag(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition1();
        return true;
    }
    /// <summary>
    /// Variant using GetCardTextureById7, FormatSortLabel, ReadColorDriftValue and
    /// UpdateCheckPosition1; it always returns false. Every non-deck path hides the gift container,
    /// and a sale tile hides the value container as well. A FindStatByIdAlt count above 1 only
    /// rewrites giftText from FindCardEntry. Deck tiles show both containers.
    /// </summary>
    public bool BindCardContent9(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById7(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetDefaultInstance().FormatSortLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatByIdAlt(cardConfigId).Count;
				
				if (surplus > 1)
				{
					giftText.text = CardCarousel.GetSharedInstance().FindCardEntry(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetSingletonInstance().ReadColorDriftValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition1();
        return false;
    }
    /// <summary>
    /// Flips the flag, adds through AddRecentCard or removes through RemoveWishedCard, and sets
    /// IsPendingCommit to false.
    /// </summary>
    public void ToggleCardSelection19(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// AddRecentCard on true, RemoveWishedCard on false after the flip, and IsPendingCommit false.
    /// </summary>
    public void ToggleCardSelection1(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flips the flag, records it through AddWishedCard or RemoveWishedCard, and sets
    /// IsPendingCommit to true.
    /// </summary>
    public void ToggleCardSelection2(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Same as the variant above: flip, AddWishedCard or RemoveWishedCard, then IsPendingCommit
    /// true.
    /// </summary>
    public void ToggleCardSelection3(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Selects on screen without recording anything.
    /// </summary>
    public void ShowSelectedBorder11()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// The comparison with true leaves isSelected unchanged. A selected tile calls AddWishedCard
    /// and an unselected one calls RemoveWishedCard, then IsPendingCommit becomes true.
    /// </summary>
    public void ToggleCardSelection7(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById2, FormatSequenceLabel, ReadRarityInt and
    /// UpdateCheckPosition; it always returns false. A sale tile shows both containers, and the
    /// other non-deck path shows the gift container too, rewriting giftText from FindStatByIdBis
    /// only when the FindStatByIdThird count exceeds 1. Deck tiles show the value container and
    /// hide the gift one.
    /// </summary>
    public bool BindCardContent2(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById2(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetLazyInstance().FormatSequenceLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.GetSharedInstance().FindStatByIdBis(cardConfigId).Count;
				if( surplus > 1)
				{
					giftText.text = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.GetOrCreateInstance().ReadRarityInt(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition();
        return false;
    }
    /// <summary>
    /// Flips isSelected, records it through AddWishedCard or RemoveWishedCard, and sets
    /// IsPendingCommit to true.
    /// </summary>
    public void ToggleCardSelection11(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only select.
    /// </summary>
    public void ShowSelectedBorder4()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flip, then AddWishedCard or RemoveWishedCard, then IsPendingCommit true, then the border.
    /// </summary>
    public void ToggleCardSelection12(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only deselect, with no account write.
    /// </summary>
    public void HideSelectedBorder3()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Marks the tile selected for display only. Unlike OnItemSelectPress, it records nothing in
    /// Account and leaves IsPendingCommit as it was.
    /// </summary>
    public void SelectItem()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Clears the flag and hides the border pair.
    /// </summary>
    public void HideSelectedBorder5()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Unselects on screen only.
    /// </summary>
    public void HideSelectedBorder8()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets the flag and shows the border pair.
    /// </summary>
    public void ShowSelectedBorder9()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Hides the border and its parent, with no Account call.
    /// </summary>
    public void HideSelectedBorder16()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Selects on screen only.
    /// </summary>
    public void ShowSelectedBorder21()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById5, FormatPageLabel, ReadAlphaTexValue and
    /// UpdateCheckPosition2; it always returns false. A sale tile hides both containers. Otherwise
    /// the gift container is shown on both paths, and a FindCardById count above 0 rewrites
    /// giftText from FindStatByIdThird. Deck tiles hide the value container and show the gift one.
    /// </summary>
    public bool BindCardContent11(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById5(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetLazyInstance().FormatPageLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.GetSharedInstance().FindCardById(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.GetInstance().FindStatByIdBis(cardConfigId).Count.ToString();
					giftContainer.SetActive(true);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetLazyInstance().ReadAlphaTexValue(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition2();
        return false;
    }
    /// <summary>
    /// Unselects the flag and border only.
    /// </summary>
    public void HideSelectedBorder13()
    {
        isSelected = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Display-only select.
    /// </summary>
    public void ShowSelectedBorder19()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets isSelected and shows the border without recording it.
    /// </summary>
    public void ShowSelectedBorder20()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// isSelected keeps its value through the comparison with true. True calls AddWishedCard,
    /// false calls RemoveWishedCard, and IsPendingCommit ends false.
    /// </summary>
    public void ToggleCardSelection15(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById10, FormatPageLabel, ReadSearchMoreCount with
    /// GetItemQualityByRarity2 and UpdateCheckPosition2; it always returns false. A sale tile hides
    /// both containers. Otherwise a FindStatByIdThird count above 1 writes the FindStatById count
    /// and hides the container, and a count of 1 or less shows it with its old text. Deck tiles
    /// hide both containers.
    /// </summary>
    public bool BindCardContent15(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById10(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetDefaultInstance().FormatPageLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count;
				
				if( surplus > 1)
				{
					giftText.text = CardCarousel.GetInstance().FindStatById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.GetOrCreateInstance().ReadSearchMoreCount(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity2(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition2();
        return false;
    }
    /// <summary>
    /// Variant using GetCardTextureById11, FormatNextIndex, ReadSearchMoreCount and
    /// UpdateCheckPosition1; it always returns true. A sale tile hides both containers. Otherwise a
    /// FindStatByIdThird count above 0 writes the FindStatByIdAlt count and hides the container,
    /// and a count of 0 shows it unchanged. Deck tiles show the value container and hide the gift
    /// one.
    /// </summary>
    public bool BindCardContent17(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById11(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetLazyInstance().FormatNextIndex(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(false);
                giftContainer.SetActive(false);
            }
            else
            {
				var surplus = CardCarousel.Instance.FindStatByIdBis(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.GetInstance().FindStatByIdAlt(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(true);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(true);
			giftContainer.SetActive(false);
		}
        var rarity = JsonRecordTable.Instance.ReadSearchMoreCount(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity1(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition1();
        return true;
    }
    /// <summary>
    /// Display-only select.
    /// </summary>
    public void ShowSelectedBorder17()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flips the flag, records it through AddRecentCard or RemoveWishedCard, and sets
    /// IsPendingCommit to false.
    /// </summary>
    public void ToggleCardSelection20(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Sets the selected flag and border only.
    /// </summary>
    public void ShowSelectedBorder18()
    {
        isSelected = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flips the flag, records it through AddRecentCard or RemoveWishedCard, and sets
    /// IsPendingCommit to true, matching OnItemSelectPress.
    /// </summary>
    public void ToggleCardSelection22(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = true;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Flips the flag, records it through AddWishedCard or RemoveWishedCard, and sets
    /// IsPendingCommit to false.
    /// </summary>
    public void ToggleCardSelection21(int cardConfigId)
    {
        isSelected = !isSelected;
        if (this.isSelected)
        {
            Account.Instance2.AddWishedCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
    /// <summary>
    /// Variant using GetCardTextureById5, FormatSequenceLabel, ReadRarityInt and
    /// UpdateCheckPosition1; it always returns false. A sale tile shows both containers. Otherwise
    /// the gift container ends hidden, and a FindStatById count above 0 only rewrites giftText from
    /// FindCardById. Deck tiles hide the value container and show the gift one.
    /// </summary>
    public bool BindCardContent19(int cardConfigId, bool forSell, Vector2 margin, bool isDeckCard = false, bool showSelected = false)
    {
        cardId = cardConfigId;
        cardThumb.sprite = AssetsManager.Instance2.profileDataAsset2.GetCardTextureById5(cardConfigId);
        if(!isDeckCard)
        {
            volumeText.text = JsonRecordTable.GetSingletonInstance().FormatSequenceLabel(cardConfigId);
            if(forSell)
            {
                volumeContainer.SetActive(true);
                giftContainer.SetActive(true);
            }
            else
            {
				var surplus = CardCarousel.GetInstance().FindStatById(cardConfigId).Count;
				
				if( surplus > 0)
				{
					giftText.text = CardCarousel.GetInstance().FindCardById(cardConfigId).Count.ToString();
					giftContainer.SetActive(false);
				}
				else
				{
					giftContainer.SetActive(false);
				}
            }
        }
		else
		{
            volumeContainer.SetActive(false);
			giftContainer.SetActive(true);
		}
        var rarity = JsonRecordTable.GetCachedInstance().ReadRarityInt(cardConfigId);
        rarityGemImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetItemQualityByRarity(rarity);
        if(isDeckCard)
        {
            isSelected = showSelected;
            selectedBorder.SetActive(showSelected);
            selectedBorder.transform.parent.gameObject.SetActive(showSelected);
            onCardPressButton.onClick.AddListener(() => OnItemSelectPress(cardConfigId));
        }
        itemHider.upDownMargin = margin;
        itemHider.UpdateCheckPosition1();
        return false;
    }
    /// <summary>
    /// The comparison with true leaves the flag as it was. True calls AddRecentCard, false calls
    /// RemoveWishedCard, and IsPendingCommit is set to false.
    /// </summary>
    public void ToggleCardSelection17(int cardConfigId)
    {
        var flag = true;
        isSelected = isSelected == flag;
        if (this.isSelected)
        {
            Account.Instance2.AddRecentCard(cardConfigId);
        }
        else
        {
            Account.Instance2.RemoveWishedCard(cardConfigId);
        }
        Account.Instance2.IsPendingCommit = false;
        selectedBorder.SetActive(isSelected);
        selectedBorder.transform.parent.gameObject.SetActive(isSelected);
    }
}
