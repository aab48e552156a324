/*
 * One slot of the profile's favourite characters, stories or cutscenes rows: the button's image
 * that ProfileItem2 fills with the favourite's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentFavoriteItem : MonoBehaviour
{
    public Image imageThumb;
}
