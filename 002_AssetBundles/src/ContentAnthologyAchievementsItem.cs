/*
 * Stores the episode id, shows its achievement sprite at native size, and returns false when no
 * sprite was found.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentAnthologyAchievementsItem : MonoBehaviour
{
	public string id;
	public Image imageThumb;

	public bool SetContent(string idEpisode)
	{
		id = idEpisode;

		imageThumb.sprite = AssetLookup.GetAchievementSprite2(idEpisode);
		imageThumb.SetNativeSize();

		return (null == imageThumb.sprite) ? (false) : (true);
	}
}
