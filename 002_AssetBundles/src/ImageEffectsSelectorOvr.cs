/*
 * Turns a fixed set of glitch image effects on the same GameObject on or off, using a per-tier
 * table of on/off flags for each effect and an optional tag filter. AwakeEffects looks up the
 * effect components once and caches them; the Show methods then read the current display tier and
 * set each cached effect's enabled flag from its table, while the Hide methods simply disable
 * them. Effects missing from the GameObject are skipped by null checks throughout.
 */
using UnityEngine;

public class ImageEffectsSelectorOvr : MonoBehaviour {
	/// <summary>
	/// Each effect has one flag per tier, indexed by the tier cast to int, so each array needs an
	/// entry for every tier value that GetHighQualityTier can return; the paired string is the tag
	/// that the WithTag methods compare against.
	/// </summary>
	public bool[] analogGlitch = new bool[3];
	public string analogGlitchTag = "";

	public bool[] analogGlitch20 = new bool[3];
	public string analogGlitch20Tag = "";

	public bool[] digitalGlitch = new bool[3];
	public string digitalGlitchTag = "";

	public bool[] videoGlitchNoiseAnalog = new bool[3];
	public string videoGlitchNoiseAnalogTag = "";

	public bool[] videoGlitchNoiseDigital = new bool[3];
	public string videoGlitchNoiseDigitalTag = "";

	public bool[] videoGlitchOldVHS = new bool[3];
	public string videoGlitchOldVHSTag = "";

	public bool[] videoGlitchSpectrumOffset = new bool[3];
	public string videoGlitchSpectrumOffsetTag = "";

	public bool[] videoGlitchVHSPause = new bool[3];
	public string videoGlitchVHSPauseTag = "";

	/// <summary>
	/// When true, the first lookup immediately applies the tier flags; when false, the effects keep
	/// whatever enabled state they already had until a Show method is called.
	/// </summary>
	public bool showOnAwake = true;

	private Kino.AnalogGlitch analogGLitchScript;
	private Kino.AnalogGlitch20 analogGLitch20Script;
	private Kino.DigitalGlitch digitalGlitchScript;
	private VideoGlitches.VideoGlitchNoiseAnalog videoGlitchNoiseAnalogScript;
	private VideoGlitches.VideoGlitchNoiseDigital videoGlitchNoiseDigitalScript;
	private VideoGlitches.VideoGlitchOldVHS videoGlitchOldVHSScript;
	private VideoGlitches.VideoGlitchSpectrumOffset videoGlitchSpectrumOffsetScript;
	private VideoGlitches.VideoGlitchVHSPause videoGlitchVHSPauseScript;

	/// <summary>
	/// Guards the one-time lookup, so the three lifecycle calls and the Show calls repeat no work
	/// after the first run.
	/// </summary>
	private bool hasAwaked = false;

	void Start () {
		AwakeEffects();
	}

	/// <summary>
	/// Unity calls Awake, then OnEnable, then Start, so in practice Awake does the lookup and the
	/// other two calls return at once.
	/// </summary>
	void Awake () {
		AwakeEffects();
	}

	void OnEnable () {
		AwakeEffects();
	}

	public void AwakeEffects () {

		if(!hasAwaked) {

			hasAwaked = true;

			// GetComponent yields null when the effect is absent, which is why every later access
			// checks for null; components added after this first lookup are never picked up.
			analogGLitchScript = gameObject.GetComponent<Kino.AnalogGlitch>();
			analogGLitch20Script = gameObject.GetComponent<Kino.AnalogGlitch20>();
			digitalGlitchScript = gameObject.GetComponent<Kino.DigitalGlitch>();
			videoGlitchNoiseAnalogScript = gameObject.GetComponent<VideoGlitches.VideoGlitchNoiseAnalog>();
			videoGlitchNoiseDigitalScript = gameObject.GetComponent<VideoGlitches.VideoGlitchNoiseDigital>();
			videoGlitchOldVHSScript = gameObject.GetComponent<VideoGlitches.VideoGlitchOldVHS>();
			videoGlitchSpectrumOffsetScript = gameObject.GetComponent<VideoGlitches.VideoGlitchSpectrumOffset>();
			videoGlitchVHSPauseScript = gameObject.GetComponent<VideoGlitches.VideoGlitchVHSPause>();	

			if(showOnAwake) {
				ShowAllEffects();
			}
			
		}
		
	}

	/// <summary>
	/// Only effects whose tag equals the argument exactly (ordinal, case-sensitive) are touched, so
	/// the default empty tag affects just the effects whose tag field was left empty.
	/// </summary>
	public void ShowAllEffectsWithTag (string tag = "") {

		AwakeEffects();
		
		// The tier is read fresh on every call, so calling a Show method again after the tier
		// changes re-applies the matching column of flags.
		RiskLevel currentGameMode = DisplayTuning.GetHighQualityTier();
		
		// For example, if the tier casts to 1 and analogGlitch is {true, false, true}, the analog
		// glitch is disabled.
		if(null != analogGLitchScript && analogGlitchTag.Equals(tag)) { analogGLitchScript.enabled = analogGlitch[(int)currentGameMode]; }
		if(null != analogGLitch20Script && analogGlitch20Tag.Equals(tag)) { analogGLitch20Script.enabled = analogGlitch20[(int)currentGameMode]; }
		if(null != digitalGlitchScript && digitalGlitchTag.Equals(tag)) { digitalGlitchScript.enabled = digitalGlitch[(int)currentGameMode]; }
		if(null != videoGlitchNoiseAnalogScript && videoGlitchNoiseAnalogTag.Equals(tag)) { videoGlitchNoiseAnalogScript.enabled = videoGlitchNoiseAnalog[(int)currentGameMode]; }
		if(null != videoGlitchNoiseDigitalScript && videoGlitchNoiseDigitalTag.Equals(tag)) { videoGlitchNoiseDigitalScript.enabled = videoGlitchNoiseDigital[(int)currentGameMode]; }
		if(null != videoGlitchOldVHSScript && videoGlitchOldVHSTag.Equals(tag)) { videoGlitchOldVHSScript.enabled = videoGlitchOldVHS[(int)currentGameMode]; }
		if(null != videoGlitchSpectrumOffsetScript && videoGlitchSpectrumOffsetTag.Equals(tag)) { videoGlitchSpectrumOffsetScript.enabled = videoGlitchSpectrumOffset[(int)currentGameMode]; }
		if(null != videoGlitchVHSPauseScript && videoGlitchVHSPauseTag.Equals(tag)) { videoGlitchVHSPauseScript.enabled = videoGlitchVHSPause[(int)currentGameMode]; }
		
	}

	/// <summary>
	/// Unlike the Show methods, this does not run the lookup first; called before it, every
	/// reference is still null and nothing is changed.
	/// </summary>
	public void HideAllEffectsWithTag (string tag = "") {
		
		if(null != analogGLitchScript && analogGlitchTag.Equals(tag)) { analogGLitchScript.enabled = false; }
		if(null != analogGLitch20Script && analogGlitch20Tag.Equals(tag)) { analogGLitch20Script.enabled = false; }
		if(null != digitalGlitchScript && digitalGlitchTag.Equals(tag)) { digitalGlitchScript.enabled = false; }
		if(null != videoGlitchNoiseAnalogScript && videoGlitchNoiseAnalogTag.Equals(tag)) { videoGlitchNoiseAnalogScript.enabled = false; }
		if(null != videoGlitchNoiseDigitalScript && videoGlitchNoiseDigitalTag.Equals(tag)) { videoGlitchNoiseDigitalScript.enabled = false; }
		if(null != videoGlitchOldVHSScript && videoGlitchOldVHSTag.Equals(tag)) { videoGlitchOldVHSScript.enabled = false; }
		if(null != videoGlitchSpectrumOffsetScript && videoGlitchSpectrumOffsetTag.Equals(tag)) { videoGlitchSpectrumOffsetScript.enabled = false; }
		if(null != videoGlitchVHSPauseScript && videoGlitchVHSPauseTag.Equals(tag)) { videoGlitchVHSPauseScript.enabled = false; }
		
	}
	
	/// <summary>
	/// Same as ShowAllEffectsWithTag but ignores tags, applying the tier flags to every effect that
	/// was found.
	/// </summary>
	public void ShowAllEffects () {

		AwakeEffects();
		
		RiskLevel currentGameMode = DisplayTuning.GetHighQualityTier();
		
		if(null != analogGLitchScript) { analogGLitchScript.enabled = analogGlitch[(int)currentGameMode]; }
		if(null != analogGLitch20Script) { analogGLitch20Script.enabled = analogGlitch20[(int)currentGameMode]; }
		if(null != digitalGlitchScript) { digitalGlitchScript.enabled = digitalGlitch[(int)currentGameMode]; }
		if(null != videoGlitchNoiseAnalogScript) { videoGlitchNoiseAnalogScript.enabled = videoGlitchNoiseAnalog[(int)currentGameMode]; }
		if(null != videoGlitchNoiseDigitalScript) { videoGlitchNoiseDigitalScript.enabled = videoGlitchNoiseDigital[(int)currentGameMode]; }
		if(null != videoGlitchOldVHSScript) { videoGlitchOldVHSScript.enabled = videoGlitchOldVHS[(int)currentGameMode]; }
		if(null != videoGlitchSpectrumOffsetScript) { videoGlitchSpectrumOffsetScript.enabled = videoGlitchSpectrumOffset[(int)currentGameMode]; }
		if(null != videoGlitchVHSPauseScript) { videoGlitchVHSPauseScript.enabled = videoGlitchVHSPause[(int)currentGameMode]; }
		
	}

	/// <summary>
	/// Disables every found effect regardless of tier or tag; a later ShowAllEffects restores them
	/// from the flag tables.
	/// </summary>
	public void HideAllEffects () {

		if(null != analogGLitchScript) { analogGLitchScript.enabled = false; }
		if(null != analogGLitch20Script) { analogGLitch20Script.enabled = false; }
		if(null != digitalGlitchScript) { digitalGlitchScript.enabled = false; }
		if(null != videoGlitchNoiseAnalogScript) { videoGlitchNoiseAnalogScript.enabled = false; }
		if(null != videoGlitchNoiseDigitalScript) { videoGlitchNoiseDigitalScript.enabled = false; }
		if(null != videoGlitchOldVHSScript) { videoGlitchOldVHSScript.enabled = false; }
		if(null != videoGlitchSpectrumOffsetScript) { videoGlitchSpectrumOffsetScript.enabled = false; }
		if(null != videoGlitchVHSPauseScript) { videoGlitchVHSPauseScript.enabled = false; }

	}

}
