/*
 * Drives a UI Image as a flipbook splash by encoding phase, speed and mirroring into the Image's
 * red, green and blue channels while keeping its alpha. OnEnable and OnValidate both re-run that
 * encoding, OnEnable also applies the serialized scene material, and Randomize rerolls the
 * settings before encoding again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three simulated splashes, testable on any plain Unity UI Image.
///
/// You can set a shape by hand in the Inspector, and pick a mirrored
/// version, which flips the image left-right but keeps the light on its
/// own side.
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(Image))]
public class WaterSplashFlipbook : MonoBehaviour
{
	public const string kShaderName = "YourStory/WaterSplashFlipbook";
	public const string kPrefEditorAnimate = "WaterSplashFlipbook.EditorAnimate";
	
	/// <summary>Which of the three simulated splashes this object plays.</summary>
	[Tooltip("Which of the three simulated splashes this object plays.")]
	public SplashShape shape;

	public int ShapeCount
	{
		get { return ShapeGuids.Length; }
	}
	
	/// <summary>Flips the splash left-right (the light stays on the same side).</summary>
	[Tooltip("Flips the splash left-right (the light stays on the same side).")]
	public bool mirror;
	
	/// <summary>Playback speed. 1 = normal, 0.5 = half speed, 0.1 = very slow.</summary>
	[Tooltip("Playback speed. 1 = normal, 0.5 = half speed, 0.1 = very slow.")]
	[Range(0.1f, 1f)]
	public float speed = 0.5f;

	/// <summary>Shifts this splash in time, in splash cycles (0.25 = a quarter of a cycle later). Any number, it wraps.</summary>
	[Tooltip("Shifts this splash in time, in splash cycles (0.25 = a quarter of a cycle later). Any number, it wraps.")]
	public float phase;

	[SerializeField]
	private Material sceneMaterial;
	
	public Material ActiveMaterial
	{
		get { return sceneMaterial; }
	}

	static readonly string[] ShapeGuids = new[] {
		"561fda42a64fc46469d3e17cc77b5374",
		"20cc4ec7c5704b06ae61881417472c7c",
		"f9dc51f0f7a5484297d351bb8b34d413",
	};
	
	public Sprite GetShapeSprite(int shapeIndex)
	{
		return null;
	}

	Image GetImage()
	{
		if (null == cachedImage)
		{
			cachedImage = GetComponent<Image>();
		}
		return cachedImage;
	}

    [System.NonSerialized]
    private Image cachedImage;

	void OnEnable()
	{
		ApplyToImage();
		Image i = GetImage();
		// Assigns the material only when one is set and it differs, so an empty field leaves the
		// Image's current material in place.
		if (null != i && null != sceneMaterial && i.material != sceneMaterial)
		{
			i.material = sceneMaterial;
		}
	}

	void OnValidate()
	{
		ApplyToImage();
	}

	void ApplyToImage()
	{
		Image i = GetImage();
		if (null == i)
		{
			return;
		}
		Color c = i.color;
		float h, s, m;
		// Wraps phase into [0,1), then maps an exact 0 to 1, so phase 2 is written as red 1 and
		// phase 1.25 as 0.25.
		h = Mathf.Repeat(phase, 1f);
		if (h <= 0f)
		{
			h = 1f;
		}
		// Rescales the 0.1 to 1 speed range onto 0 to 1, so the default 0.5 becomes 0.4 / 0.9,
		// about 0.444.
		s = Mathf.Clamp01((speed - 0.1f) / (1f - 0.1f));
		m = mirror ? 0f : 1f;
		// Writes the colour only when some channel differs, so repeated validation does not
		// reassign an unchanged colour.
		if (false
			|| !Mathf.Approximately(c.r, h)
			|| !Mathf.Approximately(c.g, s)
			|| !Mathf.Approximately(c.b, m)
			)
		{
			i.color = new Color(h, s, m, c.a);
		}
    	Sprite s0 = GetShapeSprite((int)shape);
    	if (null != s0 && i.sprite != s0)
    	{
    		i.sprite = s0;
    	}
	}

	public enum SplashShape
	{
		First,
		Second,
		Third
	}

	public void Randomize()
	{
		int n = Mathf.Max(1, ShapeCount);
		// With three shapes the step is 1 or 2, so the shape always changes: from Second (1) it
		// lands on Third or First.
		shape = (SplashShape)(((int)shape + 1 + UnityEngine.Random.Range(0, Mathf.Max(1, n - 1))) % n);
		mirror = !mirror;
		phase = UnityEngine.Random.Range(0.05f, 0.95f);
		speed = UnityEngine.Random.Range(0.45f, 0.55f);
		ApplyToImage();
	}
}
