/*
 * ScriptableObject asset, made from the ROMANCE editor menu, that holds the public profile card
 * sprites, one per card config id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetProfileData2", menuName = "ROMANCE/Create assetProfileData2", order = 1)]
public class AssetProfileData2 : ScriptableObject
{
    public List<Sprite> publicProfileCards;

    /// <summary>
    /// The card sprite for a card config id, or null when the id is outside the list.
    /// </summary>
    public Sprite GetCardTextureById(int cardId)
    {
        if (null == publicProfileCards || cardId < 0 || cardId >= publicProfileCards.Count)
        {
            return null;
        }
        return publicProfileCards[cardId];
    }

    public Sprite GetCardTextureById1(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById5(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById6(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById9(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById2(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById3(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById4(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById7(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById8(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById10(int cardId)
    {
        return GetCardTextureById(cardId);
    }

    public Sprite GetCardTextureById11(int cardId)
    {
        return GetCardTextureById(cardId);
    }
}
