/*
 * Each frame, also in edit mode, drives this object's CanvasGroup and ParticleSystem as the
 * inverse of a source layer's visibility.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StoryEnvironmentLayerManagerInverter : MonoBehaviour
{
	public StoryEnvironmentLayerManager sourceLayerManager;

	private CanvasGroup canvasGroup;

	private ParticleSystem particles;

	private void Start()
	{
	}

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		particles = GetComponent<ParticleSystem>();
	}

	private void Update()
	{
		if (null != canvasGroup && null != sourceLayerManager && null != sourceLayerManager.GetCanvasGroup())
		{
			if (sourceLayerManager.gameObject.activeSelf)
			{
				// Mirrors the source's alpha, so a source at 0.3 puts this layer at 0.7.
				canvasGroup.alpha = 1f - sourceLayerManager.GetCanvasGroup().alpha;
			}
			else
			{
				canvasGroup.alpha = 1f;
			}
		}
		if (!(null != particles) || !(null != sourceLayerManager) || !(null != sourceLayerManager.GetCanvasGroup()))
		{
			return;
		}
		// Alpha below 0.01 counts as transparent; Play or Stop is issued every frame.
		if (!sourceLayerManager.gameObject.activeSelf || sourceLayerManager.GetCanvasGroup().alpha < 0.01f)
		{
			particles.Play();
		}
		else
		{
			particles.Stop();
		}
	}
}
