/*
 * Pushes strength, step count, mask texture and a platform-dependent UV remap flag into the
 * shader's material whenever the base effect prepares it, and can restore strength and steps to
 * their initial values.
 */
using UnityEngine;

namespace VideoGlitches
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("Image Effects/Video Glitches/Video Glitch Spectrum Offset Mask")]
	public class VideoGlitchSpectrumOffsetMask : ImageEffectBase
	{
		const string MaskTexProperty = "_MaskTex";
		const string StrengthProperty = "_Strength";
		const string UVRemapProperty = "_UVRemap";
		const string StepsProperty = "_Steps";

		public float strength = 0.1f;
		public int steps = 5;
		public Texture2D maskTexture;
		public string shaderPath = "Shaders/VideoGlitchSpectrumOffsetMask";

		protected override void SetMaterialParameters ()
		{
			material.SetFloat(StrengthProperty, strength);
			material.SetInt(StepsProperty, steps);
			material.SetTexture(MaskTexProperty, maskTexture);

			// Both branches write the flag, so the material always holds either 1 or 0 here.
			if (PlatformChecks.IsGraphicsApiAllowed()) {
				material.SetFloat(UVRemapProperty, 1.0f);
			}
			else {
				material.SetFloat(UVRemapProperty, 0.0f);
			}
			base.SetMaterialParameters ();
		}

		protected override string ShaderAssetPath {
			get {
				return shaderPath;
			}
		}

		public override void ResetDefaultValues ()
		{
			// These match the field initialisers; the mask texture and shader path keep their
			// current settings.
			strength = 0.1f;
			steps = 5;
			base.ResetDefaultValues ();
		}
	}
}
