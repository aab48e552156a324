/*
 * Switches a scroll list tile's container on or off, depending on whether the tile lies between
 * the viewport's world-space top and bottom. The owner sets upDownMargin (x top, y bottom, as
 * worked out from the scroll view) when it fills the tile, then asks for a recheck; Update keeps
 * checking every frame after a short start delay.
 */
using UnityEngine;

public class ItemHider : MonoBehaviour
{
	/// <summary>
	/// Tile height shared by every tile; the first tile measured sets it.
	/// </summary>
	private static float itemHeight;
	public Vector2 upDownMargin;
	public GameObject containerToHide;
	private int startFrame;

	void Update()
	{
		if (startFrame == 0)
		{
			startFrame = Time.frameCount;
		}
		// The first frames after a (re)check leave the container as it is, while the layout
		// settles.
		if (Time.frameCount - startFrame < 4)
		{
			return;
		}
		ApplyVisibility();
	}

	public void UpdateCheckPosition()
	{
		Recheck();
	}

	public void UpdateCheckPosition1()
	{
		Recheck();
	}

	public void UpdateCheckPosition2()
	{
		Recheck();
	}

	public void CheckElementHeight()
	{
		Recheck();
	}

	/// <summary>
	/// Measures the tile height if no tile has yet, and restarts the start delay.
	/// </summary>
	private void Recheck()
	{
		if (itemHeight == 0f)
		{
			Vector3[] corners = new Vector3[4];
			((RectTransform)transform).GetWorldCorners(corners);
			itemHeight = corners[1].y - corners[0].y;
		}
		startFrame = 0;
	}

	private void ApplyVisibility()
	{
		if (null == containerToHide)
		{
			return;
		}
		bool isVisible = transform.position.y - itemHeight < upDownMargin.x && transform.position.y + itemHeight > upDownMargin.y;
		if (containerToHide.activeSelf != isVisible)
		{
			containerToHide.SetActive(isVisible);
		}
	}
}
