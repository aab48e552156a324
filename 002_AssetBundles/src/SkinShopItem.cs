/*
 * The skin shop popup. Each Show variant opens it on a row (an anthology's looks, -1 for all) and,
 * where given, limits it to the listed node ids (characters; null or empty shows all), listing a
 * card of each look; a card's button hands its look to the lobby or lounge that opened the shop.
 * InstantClose hides it at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinShopItem : MonoBehaviour
{
    private int selectedRow = -1;

    private List<string> filteredNodeIds = new List<string>();

    /// <summary>The card of one look, cloned under content for each look listed.</summary>
    public SkinShopCard cardPrefab;

    public RectTransform content;

    /// <summary>The entry last chosen in the shop, taken (and cleared) by the lobby or lounge that opens it.</summary>
    public static ItemData lastSelectedEntry;

    /// <summary>Time the shop last opened; every card's name/title swap cycle counts from it, so they swap in step.</summary>
    public static float nameSwapEpoch;

    /// <summary>Set before the shop is reopened from the lounge, so it opens again at the scroll place it had.</summary>
    public static bool restoreScrollOnReopen;

    public static void ArmScrollRestoreForReopen()
    {
        restoreScrollOnReopen = true;
    }

    public void Show(int rowSelection)
    {
        Show(rowSelection, null);
    }

    public void Show(int rowSelection, List<string> filteredNodeIds)
    {
        selectedRow = rowSelection;
        nameSwapEpoch = Time.time;
        this.filteredNodeIds = (filteredNodeIds != null) ? new List<string>(filteredNodeIds) : new List<string>();
        base.gameObject.SetActive(true);
        ListLooks();
    }

    private void ListLooks()
    {
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        List<ItemData> looks = CardRepository.GetLooks(selectedRow, (filteredNodeIds.Count > 0) ? filteredNodeIds : null);
        for (int i = 0; i < looks.Count; i++)
        {
            SkinShopCard card = Instantiate(cardPrefab, content, false);
            card.SetContent(looks[i], i + 1, false, OnCardClick);
        }
    }

    private void OnCardClick(ItemData look)
    {
        lastSelectedEntry = look;
        EventDispatcher.Instance.Dispatch("OnSkinShopCardSelected", 0f);
    }

    public void ShowForSource(int rowSelection)
    {
        Show(rowSelection, null);
    }

    public void ShowForSourceB(int rowSelection, List<string> filteredNodeIds)
    {
        Show(rowSelection, filteredNodeIds);
    }

    public void ShowWithTags(int rowSelection, List<string> filteredNodeIds)
    {
        Show(rowSelection, filteredNodeIds);
    }

    public void InstantClose()
    {
        base.gameObject.SetActive(false);
    }
}
