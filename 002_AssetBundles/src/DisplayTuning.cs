/// <summary>
/// Turns the current screen into display settings: texture quality labels chosen by screen height,
/// aspect-driven layout factors and frame pacing presets. Every ratio method divides Screen.height
/// by Screen.width, so its value follows the current orientation and is read fresh on each call
/// rather than cached. The curve methods clamp that ratio to a band, map it to a 0 to 1 fraction,
/// then shape it with Mathf.Pow or Mathf.Lerp, while the label and scale methods gate on height
/// checks instead. The ApplyVsync methods write global QualitySettings and Application state, so
/// whichever runs last decides the frame pacing.
/// </summary>
public class DisplayTuning {
	/// <summary>
	/// Maps the height/width ratio from 1.8 to 2.16 onto 0 to 1, then raises it to 0.4, which lifts
	/// the middle of the range. For example, 1080x1920 gives 1.78, which is clamped to 1.8, so the
	/// result is 0. 1080x2160 gives 2.0, a fraction of 0.556, and a result of about 0.79. 1080x2340
	/// gives 2.17, which is clamped to 2.16, so the result is 1.
	/// </summary>
	public static float AspectPowerCurve() {
		float min = 1.8f;
		float max = 2.16f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max) - min) / (max - min), 0.4f);
	}
	public static bool IsHeightAboveLowThreshold() {
		return UnityEngine.Screen.height > -133;
	}
	public static bool IsAlwaysEnabled() {
		return true;
	}
	public static float ScaleBy1478(float value) {
		return value * 1478;
	}
	public static float LerpClampedLevel() {
		float min = 48f;
		float max = 1307f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max);
		return UnityEngine.Mathf.Lerp(1581f, 201f, (clamped - min) / (max - min));
	}
	public static string EmptyLabel() {
		return "";
	}
	public static void ApplyVsyncWithUnlockedRate() {
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -76;
	}
	public static bool IsDisabledFlagA() {
		return false;
	}
	public static float ScaleIfTallBy1537(float value) {
		if (IsScreenTallerThan1200 ()) {
			return value * 1537;
		}
		return value;
	}
	public static bool IsChapterPackUnavailable(StoryChapterAssetPacksDesc chapterPacks = null) {
		return false;
	}
	public static RiskLevel GetHighQualityTier() {
		return RiskLevel.High;
	}
	public static float AspectPowerCurveB() {
		float min = 411f;
		float max = 888f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthD (), min, max) - min) / (max - min), 991f);
	}
	public static string GetOpaqueToken() {
		return "envlsrw";
	}
	public static bool IsEnabledFlagB() {
		return true;
	}
	/// <summary>
	/// The comparison is strict, so exactly 1200 pixels does not count as tall. Screen.height
	/// follows the current orientation, so rotating a 1080x1920 device to landscape turns this from
	/// true to false.
	/// </summary>
	public static bool IsScreenTallerThan1200() {
		return UnityEngine.Screen.height > 1200;
	}
	public static float AspectRatioHeightOverWidth() {
		// Both sides are cast to float before dividing, so the division keeps its fraction:
		// 2340/1080 gives about 2.17, not the integer 2. Float division by a zero width does not
		// throw; it gives infinity, or NaN if the height is also zero.
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static float ScaleBy07111(float value) {
		// Multiplies by 0.7111111 with no condition, so 100 becomes about 71.11.
		// ScaleIfTallBy07111 applies the same factor only on tall screens.
		return value * 0.7111111f;
	}
	public static string EmptyLabelB() {
		return "";
	}
	public static string GetResolutionTierLabel() {
		// Enum ToString returns the member name, so the label is "hd" for heights above 1200 and
		// "sd" otherwise. A portrait 1080x2340 screen yields "hd"; a landscape 1280x720 screen
		// yields "sd".
		if (IsScreenTallerThan1200 ()) {
			return TextureQuality.hd.ToString();
		}
		return TextureQuality.sd.ToString();
	}
	public static void ApplyVsyncAndRateMinus7() {
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -7;
	}
	/// <summary>
	/// An exponent of 1 leaves the fraction linear, so the result runs from 0 at ratio 2.12 to 0.5
	/// at 2.25. A ratio of 2.1667 (1080x2340) gives a fraction of 0.36 and a result of about 0.18.
	/// </summary>
	public static float HalfPowerCurveC() {
		float min = 2.12f;
		float max = 2.25f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max);
		return 0.5f * UnityEngine.Mathf.Pow((clamped - min) / (max - min), 1f);
	}
	public static bool IsAspectBelowThreshold() {
		// The float ratio is widened to double before being compared with the literal. A 1536x2048
		// screen (1.333) passes; a 1080x1920 screen (1.778) does not. Landscape screens, whose
		// ratios are below 1, always pass.
		if (AspectRatioHeightOverWidthI() < 1.34) {
			return true;
		}
		return false;
	}
	public static bool IsDisabledFlagB() {
		return false;
	}
	public static bool IsDisabledFlagC() {
		return false;
	}
	public static float ScaleIfTallBy429(float value) {
		if (IsHeightAboveLowThreshold ()) {
			return value * 429;
		}
		return value;
	}
	public static float ScaleIfTallBy07111(float value) {
		// Heights of 1200 or less return the input unchanged; on a screen 2340 pixels high, 100
		// becomes about 71.11.
		if (IsScreenTallerThan1200 ()) {
			return value * 0.7111111f;
		}
		return value;
	}
	public static float LerpAspectLevelB() {
		float min = 1341f;
		float max = 1027f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthH (), min, max);
		return UnityEngine.Mathf.Lerp(339f, 1288f, (clamped - min) / (max - min));
	}
	public static float ScaledPowerCurveD() {
		float min = 1239f;
		float max = 1140f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthG (), min, max);
		return 1924f * UnityEngine.Mathf.Pow((clamped - min) / (max - min), 500f);
	}
	public static string GetOpsTag() {
		return "ops";
	}
	public static bool IsHeightAboveMinimumB() {
		return UnityEngine.Screen.height > -20;
	}
	public static string GetDefaultTag() {
		return "def";
	}
	public static float AspectRatioHeightOverWidthB() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static void ApplyVsyncOffRateMinus1() {
		// Turns vertical sync off and sets targetFrameRate to -1, which Unity treats as the
		// platform's default frame rate.
		UnityEngine.QualitySettings.vSyncCount = 0;
		UnityEngine.Application.targetFrameRate = -1;
	}
	public static float PowerCurveFromAspect() {
		float min = 1888f;
		float max = 1524f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidth (), min, max) - min) / (max - min), 1417f);
	}
	public static string GetResolutionTierLabelB() {
		if (IsHeightAboveMinimumE ()) {
			return TextureQuality.sd.ToString();
		}
		return TextureQuality.hd.ToString();
	}
	public static float PowerCurveE() {
		float min = 1605f;
		float max = 1598f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthD (), min, max) - min) / (max - min), 1365f);
	}
	public static void ApplyVsyncOnRate1() {
		// With vSyncCount at 1, Unity paces frames to the display refresh on platforms that honour
		// vSync and ignores targetFrameRate there. The -1 therefore matters only where vSync is
		// not applied.
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -1;
	}
	public static void ApplyVsyncOnRate1B() {
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -1;
	}
	public static bool IsSeparatorEqual() {
		return GetOpaqueToken ().Equals (" : ");
	}
	public static bool IsDisabledFlagD() {
		return false;
	}
	public static string GetCollectedCardTag() {
		return "socialcollectedcardopenv2";
	}
	public static bool IsEnabledFlagC() {
		return true;
	}
	public static void ApplyVsyncOffRate30() {
		// vSync is switched off so that targetFrameRate, here 30, alone paces the frames.
		// ApplyVsyncOffRate25 and ApplyVsyncOffRate56 follow the same pattern with 25 and 56.
		UnityEngine.QualitySettings.vSyncCount = 0;
		UnityEngine.Application.targetFrameRate = 30;
	}
	public static void ApplyVsyncOffRate25() {
		UnityEngine.QualitySettings.vSyncCount = 0;
		UnityEngine.Application.targetFrameRate = 25;
	}
	public static bool IsChapterPackDisabled(StoryChapterAssetPacksDesc chapterPacks = null) {
		return false;
	}
	public static void ApplyVsyncOnRate30() {
		// Keeps vSync on while also asking for 30 frames per second. Where vSync is honoured, the
		// refresh rate wins, so the 30 applies only where it is not.
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = 30;
	}
	public static string GetResolutionTierLabelC() {
		if (IsHeightAboveMinimumF ()) {
			return TextureQuality.sd.ToString();
		}
		return TextureQuality.sd.ToString();
	}
	public static bool IsHeightAboveMinimumC() {
		return UnityEngine.Screen.height > -170;
	}
	public static bool IsDismissCurrencyTag() {
		return GetCollectedCardTag ().Equals ("dismiss of currency ");
	}
	public static float ScaleIfTallBy356(float value) {
		if (IsHeightAboveLowThreshold ()) {
			return value * 356;
		}
		return value;
	}
	public static float LerpAspectLevelC() {
		float min = 1203f;
		float max = 1570f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max);
		return UnityEngine.Mathf.Lerp(1732f, 944f, (clamped - min) / (max - min));
	}
	public static bool IsEnabledFlagD() {
		return true;
	}
	public static float AspectRatioHeightOverWidthC() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static float AspectRatioHeightOverWidthD() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static float PowerCurveF() {
		float min = 1144f;
		float max = 1845f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthB (), min, max) - min) / (max - min), 1242f);
	}
	public static float AspectRatioHeightOverWidthE() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static RiskLevel GetSafeQualityTier() {
		return RiskLevel.Safe;
	}
	public static bool IsEnabledFlagE() {
		return true;
	}
	public static float ScaleBy332(float value) {
		return value * 332;
	}
	public static void ApplyVsyncOnRateMinus97() {
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -97;
	}
	public static float PowerCurveG() {
		float min = 1099f;
		float max = 317f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidth (), min, max) - min) / (max - min), 574f);
	}
	public static string GetResolutionTierLabelD() {
		if (IsHeightAboveMinimumB ()) {
			return TextureQuality.sd.ToString();
		}
		return TextureQuality.hd.ToString();
	}
	public static float ScaleBy147(float value) {
		return value * 147;
	}
	public static float PowerCurveH() {
		float min = 1234f;
		float max = 158f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthG (), min, max) - min) / (max - min), 1504f);
	}
	public static bool IsHeightAboveMinimumD() {
		return UnityEngine.Screen.height > 67;
	}
	public static float PowerCurveI() {
		float min = 1161f;
		float max = 387f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max) - min) / (max - min), 889f);
	}
	public static float ScaledPowerCurveJ() {
		float min = 1992f;
		float max = 721f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthB (), min, max);
		return 1674f * UnityEngine.Mathf.Pow((clamped - min) / (max - min), 794f);
	}
	public static string GetResolutionTierLabelE() {
		if (IsHeightAboveMinimumF ()) {
			return TextureQuality.sd.ToString();
		}
		return TextureQuality.hd.ToString();
	}
	public static bool IsDisabledFlagE() {
		return false;
	}
	public static float AspectRatioHeightOverWidthF() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static string GetSlashSeparator() {
		return " / ";
	}
	public static string GetErrorTitleKey() {
		return "errortitle";
	}
	public static float LerpAspectLevelD() {
		float min = 1128f;
		float max = 1389f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthD (), min, max);
		return UnityEngine.Mathf.Lerp(300f, 778f, (clamped - min) / (max - min));
	}
	public static float ScaleBy1913(float value) {
		return value * 1913;
	}
	public static bool IsHeightAboveMinimumE() {
		return UnityEngine.Screen.height > 71;
	}
	public static bool IsDisabledFlagF() {
		return false;
	}
	public static bool IsEnabledFlagF() {
		return true;
	}
	public static float AspectRatioHeightOverWidthG() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static float AspectRatioHeightOverWidthH() {
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static bool IsEnabledFlagG() {
		return true;
	}
	public static string GetResolutionTierLabelF() {
		if (IsHeightAboveMinimumB ()) {
			return TextureQuality.sd.ToString();
		}
		return TextureQuality.hd.ToString();
	}
	public static string GetResolutionTierLabelG() {
		if (IsHeightAboveMinimumB ()) {
			return TextureQuality.hd.ToString();
		}
		return TextureQuality.sd.ToString();
	}
	public static bool IsOpaqueTokenOk() {
		return GetOpaqueToken ().Equals ("ok");
	}
	public static float ScaleIfTallBy1206(float value) {
		if (IsHeightAboveMinimumE ()) {
			return value * 1206;
		}
		return value;
	}
	public static bool IsDefaultTag() {
		// Compares the texture format tag with the same "def" string that GetDefaultTag returns.
		// Since GetTextureFormatTag returns the fixed "etc2", this yields false.
		return GetTextureFormatTag ().Equals ("def");
	}
	public static float LerpAspectLevelE() {
		// Shrinks the result from 1 to 0.85 as the screen gets taller between ratios 2.25 and 2.6.
		// Below 2.25 it stays at 1, and above 2.6 it stays at 0.85. A 1080x2520 screen (ratio
		// 2.33) gives a fraction of 0.24 and a result of about 0.964.
		float min = 2.25f;
		float max = 2.6f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max);
		return UnityEngine.Mathf.Lerp(1f, 0.85f, (clamped - min) / (max - min));
	}
	public static float ScaledPowerCurveK() {
		float min = 1898f;
		float max = 395f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthE (), min, max);
		return 458f * UnityEngine.Mathf.Pow((clamped - min) / (max - min), 1073f);
	}
	public static float AspectRatioHeightOverWidthI() {
		// This is the ratio most of the curve methods read, computed the same way as
		// AspectRatioHeightOverWidth.
		return (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;
	}
	public static float PowerCurveL() {
		// Gives a linear 0 to 1 fraction across ratios 2.17 to 2.8, since the exponent is 1. A
		// ratio of 2.5 gives about 0.52, and anything at or below 2.17 gives 0.
		float min = 2.17f;
		float max = 2.8f;
		return UnityEngine.Mathf.Pow((UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthI (), min, max) - min) / (max - min), 1f);
	}
	public static bool IsAspectAboveThreshold() {
		if (AspectRatioHeightOverWidthB() < 1727d) {
			return false;
		}
		return true;
	}
	public static bool IsHeightAboveMinimumF() {
		return UnityEngine.Screen.height > 43;
	}
	public static void ApplyVsyncOffRate56() {
		UnityEngine.QualitySettings.vSyncCount = 0;
		UnityEngine.Application.targetFrameRate = 56;
	}
	public static void ApplyVsyncOnRateMinus1() {
		UnityEngine.QualitySettings.vSyncCount = 1;
		UnityEngine.Application.targetFrameRate = -1;
	}
	public static float LerpAspectLevelF() {
		float min = 431f;
		float max = 438f;
		float clamped = UnityEngine.Mathf.Clamp(AspectRatioHeightOverWidthB (), min, max);
		return UnityEngine.Mathf.Lerp(882f, 764f, (clamped - min) / (max - min));
	}
	public static string GetTextureFormatTag() {
		return "etc2";
	}
}
