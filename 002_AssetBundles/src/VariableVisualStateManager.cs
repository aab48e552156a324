/*
 * Maps a SelectionState onto the Image and CanvasGroup cached in Awake; if SetState runs before
 * Awake, both are still null and nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class VariableVisualStateManager : MonoBehaviour
{
	public Sprite idleState;

	public Sprite selectedState;

	public Sprite unavailableState;

	private Image image;

	private CanvasGroup canvasGroup;

	private void Awake()
	{
		image = base.gameObject.GetComponent<Image>();
		canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
	}

	public void SetState(SelectionState state)
	{
		switch (state)
		{
		case SelectionState.idle:
			if (!(null == image) && !(null == idleState))
			{
				image.sprite = idleState;
			}
			// Setting full alpha here undoes the 0.25 fade that an earlier unavailable state may
			// have left.
			if (!(null == canvasGroup))
			{
				canvasGroup.alpha = 1f;
			}
			break;
		case SelectionState.selected:
			if (!(null == image) && !(null == selectedState))
			{
				image.sprite = selectedState;
			}
			if (!(null == canvasGroup))
			{
				canvasGroup.alpha = 1f;
			}
			break;
		case SelectionState.unavailable:
			// The fade is only a fallback for a missing sprite or Image; when a sprite is swapped
			// in, alpha keeps its previous value.
			if (!(null == image) && !(null == unavailableState))
			{
				image.sprite = unavailableState;
			}
			else if (!(null == canvasGroup))
			{
				canvasGroup.alpha = 0.25f;
			}
			break;
		}
	}

	private void Start()
	{
	}
}
