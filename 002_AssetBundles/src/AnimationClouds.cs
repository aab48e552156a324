/*
 * Feeds the attached Image's material a looping time fraction plus an offset every frame,
 * including in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AnimationClouds : MonoBehaviour
{
	public float animationSpeed = 0.1f;

	private void Update()
	{
		if (null != cloudMaterial)
		{
			// Modulo keeps this in [0,1): 12 seconds at speed 0.1 gives 0.2. The offset is added
			// afterwards, so the sent value can leave that range.
			float num = Time.realtimeSinceStartup * animationSpeed % 1f;
			cloudMaterial.SetFloat("_TimeFrac", num + additionalUVOffset);
		}
	}

	private void Awake()
	{
		Image image = GetComponent<Image>();
		if (null != image)
		{
			cloudMaterial = image.material;
		}
	}

	public float additionalUVOffset;

	private UnityEngine.Material cloudMaterial;
}
