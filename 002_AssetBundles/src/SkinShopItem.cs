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

    public void Show(int rowSelection)
    {
        Show(rowSelection, null);
    }

    public void Show(int rowSelection, List<string> filteredNodeIds)
    {
        selectedRow = rowSelection;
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
