/*
 * Other spellings the game uses to reach the AssetsManager: Instance3 is the same lookup as
 * Instance2; LoadSprite loads a sprite by resource name.
 */
using UnityEngine;

public partial class AssetsManager : MonoBehaviour
{
    public static AssetsManager Instance3
    {
        get { return Instance2; }
    }

    public Sprite LoadSprite(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            return null;
        }
        return Resources.Load<Sprite>(spriteName);
    }
}
