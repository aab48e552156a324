/*
 * Fills one player chat line after Initialize receives the saved message, the display settings and
 * the story data. Title and body text go through percent-variable resolution, the icon and the
 * optional picture are looked up as story items, and any part without content is hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryChatPlayerMessageManager : MonoBehaviour {
	public TextMeshProUGUI title;
	public TextMeshProUGUI body;
	public Image icon;
	public Image bubble;
	public VerticalLayoutGroup bubbleVerticalLayout;
	public Image img;
	public RectOffset imgPaddingForBubbleVerticalLayout;

	void Awake() {
		
	}

	void Start() {
		
	}

	public void Initialize(SaveRecord msg, ChatMetaStep settings, StorySaveData story) {
		// When names are off, the whole title object is hidden, so the timestamp never shows
		// either.
		if(settings.ShowNames) {
			string stringTitle = StoryVariables.ResolvePercentVariables(msg.Secondary);

			if(settings.ShowTimestamps) {
				stringTitle += ", " + msg.Label;
			}

			title.text = stringTitle;
			title.SetText(stringTitle, true);
		}
		else {
			(title.gameObject).SetActive(false);
		}
		
		body.text = StoryVariables.ResolvePercentVariables(msg.Primary);
		body.SetText(StoryVariables.ResolvePercentVariables(msg.Primary), true);

		var iconAsset = AssetLookup.FindStoryItem(story.Body.ResolveItemAlias(msg.Tertiary));
		// A missing icon asset hides the icon object instead of keeping the prefab's sprite.
		if(null != iconAsset) {
			icon.sprite = iconAsset.sprite;
			icon.SetNativeSize();
		}
		else {
			(icon.gameObject).SetActive(false);
		}
		
		try {
			// An empty Detail leaves img as it is. A found picture takes the place of the body:
			// the bubble gets the picture padding and the body text is hidden.
			if((msg.Detail.Length > 0) && (null != img)) {
				var imgAsset = AssetLookup.FindStoryItem(story.Body.ResolveItemAlias(msg.Detail));
				if(null != imgAsset) {
					if(null != bubbleVerticalLayout) {
						bubbleVerticalLayout.padding.left = imgPaddingForBubbleVerticalLayout.left;
						bubbleVerticalLayout.padding.right = imgPaddingForBubbleVerticalLayout.right;
						bubbleVerticalLayout.padding.top = imgPaddingForBubbleVerticalLayout.top;
						bubbleVerticalLayout.padding.bottom = imgPaddingForBubbleVerticalLayout.bottom;
					}

					(img.gameObject).SetActive(true);

					img.sprite = imgAsset.sprite;
					img.SetNativeSize();

					(body.gameObject).SetActive(false);
				}
				else {
					(img.gameObject).SetActive(false);
				}
			}
		}
		catch(System.Exception argException) {
			// Any exception during picture setup is logged and swallowed, so the title, body and
			// icon already set stay in place.
			GameUtils.LogException3(argException);
		}
	}

	void OnDestroy() {
		// Drops the icon's sprite reference when the line is destroyed.
		this.icon.sprite = null;
	}
}
