/*
 * Bobs a UI element vertically around its starting anchored position, recomputing the y each frame
 * from sine and cosine of real time. Awake records the start position and picks a phase offset,
 * and Update applies the chosen preset's curve.
 */
using UnityEngine;

public class AnimationTranslationPreset: MonoBehaviour
	{
		#region Declares variables
		public MovementPreset preset;
		public float speedCoefficient = 1, intensityCoefficient = 1;
		public bool randomSeed = true;
		
		Vector2 translation = new Vector2(0,10);
		Vector2 translation2 = new Vector2(0,-10);
		
		Vector2 translationFloatScreen = new Vector2(0,3);
		Vector2 translation2FloatScreen = new Vector2(0,-3);
		
		Vector2 translationMovementBump = new Vector2(0,12);
		Vector2 translation2MovementBump = new Vector2(0,-12);
		#endregion
		#region  MonoBehaviour Callbacks
		private Vector2 targetPosition, initialPosition;
		private RectTransform rectTransform;
		private float phaseOffset;
		/// <summary>
		/// Static, so it is shared by every instance and holds the offset picked by whichever Awake
		/// ran most recently.
		/// </summary>
		private static float lastPhaseOffset;
		
private void Awake()
		{
			rectTransform = gameObject.GetComponent<RectTransform>();
			initialPosition = rectTransform.anchoredPosition;
			if (randomSeed)
			{
				// Tries up to 10 draws for an offset more than 2.073451328 apart from the previous
				// one; if none qualifies, the last draw is kept anyway.
				for (int attempt = 0; attempt < 10; attempt++)
				{
					phaseOffset = GameUtils.RandomFloatRangeAlt(0, 6.28318548f);
					if (Mathf.Abs(lastPhaseOffset - phaseOffset) > 2.073451328f) break;
				}
				lastPhaseOffset = phaseOffset;
			}
		}
private void Start()
		{
		}
private void Update()
		{
			if (preset == MovementPreset.presetFloatScreen)
			{
				// Uses Time.realtimeSinceStartup, so the motion ignores Time.timeScale.
				// speedCoefficient scales both the offset and time.
				float tempX =  (Mathf.Sin(phaseOffset * speedCoefficient + Time.realtimeSinceStartup * speedCoefficient) + 1) / 2;
				// The product stays within 0 to 0.75, so the lerp reaches +10 but only down to -5.
				// For example, sin 0 and cos 1 give 0.5 × 0.75 = 0.375, which puts y at 10 − 20 ×
				// 0.375 = 2.5.
				tempX *= 0.25f + (Mathf.Cos(phaseOffset * speedCoefficient + Time.realtimeSinceStartup * speedCoefficient) + 1) / 4;
				targetPosition = initialPosition + Vector2.Lerp(
					translation*intensityCoefficient, 
					translation2*intensityCoefficient, 
					tempX);
				// Keeps the current x so that only y is driven here.
				targetPosition.x = rectTransform.anchoredPosition.x;
				rectTransform.anchoredPosition = (targetPosition);
			}
			else if (preset == MovementPreset.presetFloatShip)
			{
				float tempY = (Mathf.Sin(phaseOffset * speedCoefficient + Time.realtimeSinceStartup * speedCoefficient) + 1) / 2;
				targetPosition = initialPosition + Vector2.Lerp(
				translationFloatScreen*intensityCoefficient,
				translation2FloatScreen*intensityCoefficient, 
				tempY);
				targetPosition.x = rectTransform.anchoredPosition.x;
				rectTransform.anchoredPosition = (targetPosition);
			}
			if (preset == MovementPreset.presetMovementBumps)
			{
				float tempY = (Mathf.Sin(phaseOffset * speedCoefficient + Time.realtimeSinceStartup * speedCoefficient) + 1) / 2;
				tempY *= 0.25f + (Mathf.Cos(phaseOffset * speedCoefficient + Time.realtimeSinceStartup * speedCoefficient) + 1) / 4;
				targetPosition = initialPosition + Vector2.Lerp(
				translationMovementBump*intensityCoefficient, 
				translation2MovementBump*intensityCoefficient, 
				tempY);
				targetPosition.x = rectTransform.anchoredPosition.x;
				rectTransform.anchoredPosition = (targetPosition);
			}
		}
#endregion
	}
