/*
 * On device tier 0, makes the attached Image fully transparent, or deactivates the object when it
 * has no Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideImageAlphaForDeviceTierHigh : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		if ((int)PlatformChecks.GetCurrentTier() == 0)
		{
			Image image = gameObject.GetComponent<Image>();
			if (null != image)
			{
				image.color = new Color(0, 0, 0, 0);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
