/*
 * Holds one grid cell's kind, position, flags and display object. MatchesCellA counts two cells as
 * the same when kind, row and column agree, and it ignores Depth and the other fields.
 */
using UnityEngine;
public class GridCell {
    public int weight;
    public bool IsVisible;
    public bool IsLocked;
    public bool IsSelected;
    public AssetBundleKind Kind;
    public int Row;
    public int Column;
    public int Depth;
    public DownloadAction Tint;
    public GameObject View;
    public string Label;
    public bool IsActive;
    public bool IsDirty;
    public bool IsPinned;
    public bool MatchesCellA(GridCell other) => other.Kind == Kind && other.Row == Row && other.Column == Column;
}
