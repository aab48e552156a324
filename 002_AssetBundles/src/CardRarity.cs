/// <summary>
/// None is -1, so the default value 0 is rarity0, not None.
/// </summary>
public enum CardRarity
{
    None = -1,
    rarity0, 
    rarity1, 
    rarity2, 
    rarity3, 
    rarity4
}
