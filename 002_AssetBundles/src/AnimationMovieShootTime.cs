/*
 * Shows a pooled timer's remaining time on a label every frame, in centiseconds. Awake, Start and
 * OnEnable each create the timer if it is missing, and OnDestroy releases it.
 */
using UnityEngine;
using TMPro;

public class AnimationMovieShootTime : MonoBehaviour
{
	public TextMeshProUGUI text;

	private DecayingPoolItem timer;

	private void OnEnable()
	{
		EnsureTimer();
		timer.ResetTo(0f);
	}

	private void Start()
	{
		EnsureTimer();
	}

	private void Update()
	{
		if (text != null && timer != null)
		{
			// The remaining seconds are scaled by 100 and truncated, so 1.239 becomes 123.
			text.SetText(GameUtils.FormatTimeCentiseconds((int)(timer.GetRemainingCopy() * 100f)), true);
		}
	}

	private void Awake()
	{
		EnsureTimer();
	}

	private void OnDestroy()
	{
		DecayingPoolItem.ReleaseInstance(timer);
		timer = null;
	}

	private void EnsureTimer()
	{
		if (timer == null)
		{
			timer = DecayingPoolItem.CreateDefaultEntry(false);
		}
	}
}
