/*
 * Switches a list entry's container on or off each frame, depending on whether the entry's
 * position lies between the scroll viewport's world-space top and bottom, which OnSetContent must
 * record first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentScrollItemHider : MonoBehaviour
{
	private static float itemHeight;
	private Vector2 viewportMargins;
	private int startFrame;
	public GameObject containerToHide;
	void Update() 
	{
		if(startFrame == 0)
		{
			startFrame = Time.frameCount;
		}
		// Skips the first four frames after the first Update, leaving the container as it is.
		if(Time.frameCount - startFrame < 4)
		{
			return;
		}
		bool isVisible = IsInsideViewport();
		containerToHide.SetActive(isVisible);
	}
	private bool IsInsideViewport()
	{
		
		float upperMargin = viewportMargins.x;
		float lowerMargin = viewportMargins.y;
		// Example: upper 500, lower 100, itemHeight 50, y 540 is visible, since 490 < 500 and 590
		// > 100.
		bool isAboveLower = transform.position.y - itemHeight < upperMargin;
		bool isBelowUpper = transform.position.y + itemHeight > lowerMargin;
		return isAboveLower && isBelowUpper;
	}
	public void OnSetContent(ScrollRect scrollRect)
	{
		viewportMargins = CalculateViewportUpDownMargins(scrollRect);
		CalculateItemHeight();
	}
	public Vector2 CalculateViewportUpDownMargins(ScrollRect scrollRect)
	{
		var viewport = scrollRect.viewport;
		var viewportCorners = new Vector3[4];
		viewport.GetWorldCorners(viewportCorners);
		var viewportBottomRight = viewportCorners[0];
		// Corner 1 is the viewport's top and corner 0 its bottom, so this returns (top y, bottom
		// y).
		return new Vector2(viewportCorners[1].y, viewportBottomRight.y);
	}
	private void CalculateItemHeight()
	{
		// The height is static, so the first item measured sets it for every instance.
		if(itemHeight != 0f)
		{
			return;
		}
		var corners = new Vector3[4];
		((RectTransform)transform).GetWorldCorners(corners);
		var bottomRight = corners[0];
		
		itemHeight = corners[1].y -  bottomRight.y;
	}
	public ContentScrollItemHider () {}
}
