/*
 * Applies an analog-video glitch to everything the attached camera renders. Each frame,
 * OnRenderImage turns three strengths into shader parameters and blits the image through a
 * material built from the serialized shader. The inspector, the properties and every Get/Set
 * method all read and write those same three fields directly, so a change shows on the next
 * rendered frame.
 */
using System;
using UnityEngine;

namespace Kino
{
	[ExecuteInEditMode]
	[AddComponentMenu("Kino Image Effects/Analog Glitch 20")]
	[RequireComponent(typeof(Camera))]
	public class AnalogGlitch20 : MonoBehaviour
	{
		public float ScanLineJitter
		{
			get
			{
				return _scanLineJitter;
			}
			set
			{
				_scanLineJitter = value;
			}
		}
		public float HorizontalShake
		{
			get
			{
				return _horizontalShake;
			}
			set
			{
				_horizontalShake = value;
			}
		}
		public float ColorDrift
		{
			get
			{
				return _colorDrift;
			}
			set
			{
				_colorDrift = value;
			}
		}
		/// <summary>
		/// Each Get method returns one strength field as stored, and each Set method assigns it,
		/// with no clamping.
		/// </summary>
		public float GetScanLineJitter()
		{
			return _scanLineJitter;
		}
		public float GetScanLineJitterValue()
		{
			return _scanLineJitter;
		}
		public float GetScanLineJitterLevel()
		{
			return _scanLineJitter;
		}
		public float GetScanLineJitterCurrent()
		{
			return _scanLineJitter;
		}
		public void SetScanLineJitter(float value)
		{
			_scanLineJitter = value;
		}
		public void SetScanLineJitterValue(float value)
		{
			_scanLineJitter = value;
		}
		public void SetScanLineJitterLevel(float value)
		{
			_scanLineJitter = value;
		}
		public float GetHorizontalShake()
		{
			return _horizontalShake;
		}
		public float GetHorizontalShakeValue()
		{
			return _horizontalShake;
		}
		public float GetHorizontalShakeLevel()
		{
			return _horizontalShake;
		}
		public float GetHorizontalShakeCurrent()
		{
			return _horizontalShake;
		}
		public float GetHorizontalShakeAmount()
		{
			return _horizontalShake;
		}
		public float GetHorizontalShakeStrength()
		{
			return _horizontalShake;
		}
		public void SetHorizontalShake(float value)
		{
			_horizontalShake = value;
		}
		public void SetHorizontalShakeValue(float value)
		{
			_horizontalShake = value;
		}
		public void SetHorizontalShakeLevel(float value)
		{
			_horizontalShake = value;
		}
		public float GetColorDrift()
		{
			return _colorDrift;
		}
		public float GetColorDriftValue()
		{
			return _colorDrift;
		}
		public float GetColorDriftLevel()
		{
			return _colorDrift;
		}
		public float GetColorDriftCurrent()
		{
			return _colorDrift;
		}
		public float GetColorDriftAmount()
		{
			return _colorDrift;
		}
		public void SetColorDrift(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftValue(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftLevel(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftCurrent(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftAmount(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftStrength(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftRate(float value)
		{
			_colorDrift = value;
		}
		public void SetColorDriftOffset(float value)
		{
			_colorDrift = value;
		}
		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// The material is built on the first render, and again whenever the reference compares
			// as null, so _shader must be assigned by then.
			if (_material == null)
			{
				_material = new Material(_shader);
				// DontSave keeps this runtime material out of saved scenes, since the component
				// also runs in edit mode.
				_material.hideFlags = HideFlags.DontSave;
			}
			_material.SetTexture("_NoiseTex", _noiseMap);
			// For jitter 0.5: x = 1 - 0.6 = 0.4 and y = 0.002 + 0.125 * 0.05 = 0.00825. For jitter
			// 1: x clamps from -0.2 to 0 and y = 0.052.
			float x = Mathf.Clamp01(1f - _scanLineJitter * 1.2f);
			float y = 0.002f + Mathf.Pow(_scanLineJitter, 3f) * 0.05f;
			_material.SetVector("_ScanLineJitter", new Vector2(y, x));
			_material.SetFloat("_HorizontalShake", _horizontalShake * 0.2f);
			// The second component grows with Time.time, so the shader gets a new value every
			// frame even when _colorDrift stays fixed.
			Vector2 vector = new Vector2(_colorDrift * 0.04f, Time.time * 606.11f);
			_material.SetVector("_ColorDrift", vector);
			Graphics.Blit(source, destination, _material);
		}
		public AnalogGlitch20()
		{
		}
		[SerializeField]
		public Texture2D _noiseMap;
		/// <summary>
		/// Range only limits the inspector slider; values set from code are not bounded.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		public float _scanLineJitter;
		[SerializeField]
		[Range(0f, 1f)]
		public float _horizontalShake;
		[SerializeField]
		[Range(0f, 1f)]
		public float _colorDrift;
		[SerializeField]
		private Shader _shader;
		private Material _material;
	}
}
