/*
 * Scroll list of profile thumbnails: ProfileItem2 hands it the item names to show and the folder
 * their thumbnail files are read from; the list keeps both and reloads when they change.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopRect : MonoBehaviour
{
    public List<string> Items = new List<string>();

    public string Folder = "";

    public void SetParamsToScrollThumbnails(List<string> items, string folder)
    {
        Items = new List<string>(items);
        Folder = folder;
    }
}
