/*
 * Plain data for one shop or wardrobe item. Most numeric fields start at -1 and strings start
 * empty, while Quantity, Level, IsEquipped and IsHidden have no initializer and start at zero or
 * false.
 */
using UnityEngine;

public class ItemData
{
    public int GroupId = -1;
    public string DisplayName = "";
    public string Description = "";
    public int Price = -1;
    public ShopOfferRules Category;
    public int Order = -1;
    public CurrencyType Rarity = CurrencyType.None;
    public string Tag = "";
    public int SlotIndex = -1;
    public int VariantIndex = -1;
    public bool IsLocked = false;
    public bool IsNew = false;
    public long ExpiryTicks = 0;
    public int UnlockLevel = -1;
    public int Quantity;
    public int StackLimit = -1;
    public bool IsEquipped;
    public int SortKey = -1;
    public int Level;
    public bool IsFavorite = false;
    public bool IsHidden;
    public Sprite Icon;
    public bool IsPremium = false;
}
