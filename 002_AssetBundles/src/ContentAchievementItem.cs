/*
 * SetContent fills the thumbnail sprite and count label from one ThresholdLookup, so imageThumb
 * and activeNumber must be assigned before it runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentAchievementItem : MonoBehaviour
{
	public void SetContent(ThresholdLookup achievement)
	{
		imageThumb.sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialStatsLevelSprite(achievement.SampleCount);
		// Shows how many entries Points holds, not a sum of them.
		activeNumber.text = achievement.Points.Count.ToString();
	}

	public Image imageThumb;

	public Image imageActiveNumber;

	public TextMeshProUGUI activeNumber;

	public Image imageInactiveNumber;
}
