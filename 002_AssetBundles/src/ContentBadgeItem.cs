/*
 * One slot of the profile's badges grid: the button's image that ProfileItem2 fills with the
 * badge sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentBadgeItem : MonoBehaviour
{
    public Image imageThumb;
}
