/*
 * On Awake, copies this helper's mask texture and shader path onto the
 * VideoGlitchSpectrumOffsetMask component on the same GameObject.
 */
using UnityEngine;

public class VideoGlitchSpectrumOffsetMaskHelper : MonoBehaviour
{
	public string shaderPath = "Shaders/VideoGlitchSpectrumOffsetMask";
	public Texture2D maskTexture;

	void Awake ()
	{
		var material = gameObject.GetComponent<VideoGlitches.VideoGlitchSpectrumOffsetMask> ();
		material.maskTexture = maskTexture;
		material.shaderPath= shaderPath;
	}
}
