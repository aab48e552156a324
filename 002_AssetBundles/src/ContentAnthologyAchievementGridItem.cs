/*
 * Shows an achievement picture, or a locked picture matching the theme when the checksum check
 * fails, and turns its button on or off by comparing the cell's world y against a range passed to
 * SetContent. SetContent must run first: it stores that range and measures the shared height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentAnthologyAchievementGridItem : MonoBehaviour {
	public Button gridButton;
	public Image imageThumb;
	public LobbyStoryData profile;
	public string spriteName;
	private Vector2 visibleRange;
	private int startFrame;
	/// <summary>
	/// Shared by every cell and measured only once, by the first cell set up; it stays zero until
	/// then.
	/// </summary>
	private static float itemHeight;

	private void Update() {
		if (startFrame == 0) {
			startFrame = Time.frameCount;
		}
		if (Time.frameCount - startFrame < 4) {
			return;
		}
		bool visible = IsInVisibleRange();
		gridButton.gameObject.SetActive(visible);
	}

	public void SetContent(LobbyStoryData storyData, Sprite sprite, Vector2 visibleRange) {
		this.visibleRange = visibleRange;
		profile = storyData;
		spriteName = sprite.name;
		if (!profile.IsChecksumMatch(spriteName)) {
			// Any other theme value leaves the previous sprite in place.
			switch (Account.Instance2.GetBrightness()) {
				case ThemeVariant.bright:
					imageThumb.sprite = AssetsManager.Instance2.lobbyDataAsset.achievementLockedSprites[0];
					break;
				case ThemeVariant.dark:
					imageThumb.sprite = AssetsManager.Instance2.lobbyDataAsset.achievementLockedSprites[1];
					break;
			}
		} else {
			imageThumb.sprite = sprite;
		}
		MeasureItemHeight();
	}

	private void MeasureItemHeight() {
		if (itemHeight != 0f) {
			return;
		}
		Vector3[] corners = new Vector3[4];
		((RectTransform)transform).GetWorldCorners(corners);
		Vector3 bottomLeft = corners[0];
		itemHeight = corners[1].y - bottomLeft.y;
	}

	private bool IsInVisibleRange() {
		float top = visibleRange.x;
		float bottom = visibleRange.y;
		// Both bounds are widened by one itemHeight. With range (500, 100) and height 50, the
		// button stays active for y between 50 and 550.
		bool belowTop = transform.position.y - itemHeight < top;
		bool aboveBottom = transform.position.y + itemHeight > bottom;
		return belowTop & aboveBottom;
	}
}
