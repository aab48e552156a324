/*
 * Holds one menu card entry; text fields default to empty, Rank to -1, Level to 1, and a new entry
 * starts visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardEntry
{
    public CoverTextSource Kind;
    public int Width;
    public int Height;
    public string Title = "";
    public int Rank = -1;
    public string Label = "";
    public int Priority;
    public bool IsVisible = true;
    public bool IsLocked;
    public bool IsHidden;
    public string Subtitle = "";
    public string Description = "";
    public StoryFilter FilterMode = StoryFilter.filterNone;
    public int Level = 1;
    public List<int> Tags = new List<int>();
}
