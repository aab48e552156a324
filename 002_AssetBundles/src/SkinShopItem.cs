/*
 * The skin shop popup. Each Show variant opens it on a row (-1 for none) and, where given, limits
 * it to the listed node ids (null or empty shows all); InstantClose hides it at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinShopItem : MonoBehaviour
{
    private int selectedRow = -1;

    private List<string> filteredNodeIds = new List<string>();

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
