/// <summary>
/// A plain mutable record of level, score, lives, coins, six flags and a label that starts empty.
/// </summary>
public class PlayerProgress
{
    public int Level;
    public int Score;
    public int Lives;
    public int Coins;
    public bool IsEnabled;
    public bool IsVisible;
    public bool IsLocked;
    public bool IsHidden;
    public bool IsSelected;
    public bool IsDirty;
    public string Label = "";
}
