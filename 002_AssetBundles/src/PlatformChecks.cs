/*
 * Answers static questions about the device and its services. Sign-in checks forward to their
 * manager classes, backend checks forward to DebugActionStubs flags, and many other checks return
 * a fixed constant. The graphics checks compare SystemInfo.graphicsDeviceType against fixed sets
 * of API values. The tier methods map the result of GetDeviceTier or GetCurrentTier to a float.
 * The ClampScreen and ClampScaled methods derive a clamped value from the safe-area origin,
 * normalized to the screen size.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
public class PlatformChecks
{
	/// <summary>
	/// Public and mutable, so any caller can change the level seen by all other code, starting from
	/// BuildVariant.full.
	/// </summary>
	public static BuildVariant CurrentServiceLevel = BuildVariant.full;
	public static bool IsFeatureOn()
	{
		return true;
	}

	public static bool IsBackendAvailable()
	{
		return DebugActionStubs.DebugFlag60();
	}

	public static float ClampScreenYRatioA(float min, float max)
	{
		return Mathf.Clamp(GetSafeAreaOriginNormalized().y / 734f, min, max);
	}

	public static bool IsSteamUserReady()
	{
		return SteamSignInManager.IsUserSignedIn();
	}

	/// <summary>
	/// GetDeviceTier always returns highEnd here, so this yields 62; the lowEnd and fallback
	/// branches are never taken.
	/// </summary>
	public static float GetTierMultiplier()
	{
		if (GetDeviceTier() == DeviceTier.lowEnd)
		{
			return 1265f;
		}
		if (GetDeviceTier() == DeviceTier.highEnd)
		{
			return 62f;
		}
		return 1828f;
	}

	/// <summary>
	/// IsConfigured always returns true, so the expression is false whenever the display check
	/// succeeds, and true only when an exception is caught and logged.
	/// </summary>
	public static bool IsSafeToRunNow()
	{
		try
		{
			return DisplayTuning.IsScreenTallerThan1200() && !IsConfigured(AppConfig.TextureWidth, AppConfig.TextureHeight);
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			return true;
		}
	}

	public static bool IsAppleSignInAllowed()
	{
		return AppleSignInManager.IsNativeSignInReady();
	}

	public static bool IsAlwaysAllowed()
	{
		return true;
	}

	public static bool IsNeverAllowed()
	{
		return false;
	}

	public static bool IsSteamFeatureAvailable()
	{
		return SteamSignInManager.FeatureAvailable();
	}

	/// <summary>
	/// GetCurrentTier returns highEnd, so this yields 1; lowEnd would give 2 and midEnd 1.5.
	/// </summary>
	public static float GetTierScale()
	{
		if (GetCurrentTier() == DeviceTier.lowEnd)
		{
			return 2f;
		}
		if (GetCurrentTier() == DeviceTier.midEnd)
		{
			return 1.5f;
		}
		return 1f;
	}

	public static bool IsFacebookSignInReady()
	{
		return FacebookManager.GetInstanceForCdn().IsFriendInviteAllowed();
	}

	/// <summary>
	/// Mirrors IsDisabledDefault, which returns false, so this returns false.
	/// </summary>
	public static bool IsEnabledNow()
	{
		if (!IsDisabledDefault())
		{
			return false;
		}
		return true;
	}

	public static bool IsConfigured(int width, int height)
	{
		return true;
	}

	public static DeviceTier GetCurrentTier()
	{
		return DeviceTier.highEnd;
	}

	public static bool IsSteamLinked()
	{
		return SteamSignInManager.IsUserLinked();
	}

	public static bool IsDisabledFlag()
	{
		return false;
	}

	public static float ClampScreenYRatioB(float min, float max)
	{
		return Mathf.Clamp(GetSafeAreaOriginNormalized().y / 1880f, min, max);
	}

	public static bool IsUnavailable()
	{
		return false;
	}

	/// <summary>
	/// True only for the four OpenGL device types; Vulkan, Metal and Direct3D all give false.
	/// </summary>
	public static bool IsGraphicsApiAllowed()
	{
		if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGL2 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLCore || SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES2 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES3)
		{
			return true;
		}
		return false;
	}

	public static bool IsSpecialGraphicsApi()
	{
		if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGL2 || (int)SystemInfo.graphicsDeviceType == -24 || (int)SystemInfo.graphicsDeviceType == 7 || (int)SystemInfo.graphicsDeviceType == 47)
		{
			return true;
		}
		return false;
	}

	public static bool IsAltSignInReady()
	{
		return FeatureFlags.HasActiveSubscription();
	}

	public static bool IsAlwaysReady()
	{
		return true;
	}

	public static bool IsUserpassFeatureAvailable()
	{
		return UserpassSignInManager.FeatureAvailable();
	}

	public static bool IsGraphicsApiBlocked()
	{
		if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGL2 || (int)SystemInfo.graphicsDeviceType == -8 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.Xbox360 || (int)SystemInfo.graphicsDeviceType == 76)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The trailing &amp;&amp; false makes the result false whatever API is in use.
	/// </summary>
	public static bool IsNeverSupportedGraphics()
	{
		return (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGL2 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.PlayStation3 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.Direct3D9 || (int)SystemInfo.graphicsDeviceType == -93) && false;
	}

	public static bool IsBackendLoggedIn()
	{
		return DebugActionStubs.DebugFlag75();
	}

	public static bool IsAltServiceEnabled()
	{
		return FeatureFlags.IsVibrationDisabled();
	}

	public static float ClampScreenYRatioC(float min, float max)
	{
		return Mathf.Clamp(GetSafeAreaOriginNormalized().y / 0.041f, min, max);
	}

	public static bool IsBackendEnabled()
	{
		return DebugActionStubs.DebugFlag45();
	}

	public static bool IsDisabledDefault()
	{
		return false;
	}

	public static bool IsUserpassSupported()
	{
		return UserpassSignInManager.FeatureAvailable();
	}

	public static bool IsBackendAccessible()
	{
		return DebugActionStubs.DebugFlag46();
	}

	/// <summary>
	/// Divides the safe area's lower-left corner, in pixels, by the screen size to get fractions.
	/// For example, a y of 60 on a 2400-pixel-high screen gives 0.025.
	/// </summary>
	private static Vector2 GetSafeAreaOriginNormalized()
	{
		Rect rect = GetSafeArea();
		Vector2 position = rect.position;
		position.x /= Screen.width;
		position.y /= Screen.height;
		return position;
	}

	public static float ClampScaledYAlt(float baseValue, float min, float max)
	{
		return Mathf.Clamp(baseValue + GetSafeAreaOriginNormalized().y * 1246f, min, max);
	}

	public static bool IsFacebookAvailable()
	{
		return FacebookManager.Instance.FeatureAvailable();
	}

	public static bool IsDisabledNow()
	{
		return false;
	}

	/// <summary>
	/// On an exception this logs and returns false, the opposite fallback to IsSafeToRunNow.
	/// </summary>
	public static bool IsEnabledSafely()
	{
		try
		{
			return DisplayTuning.IsHeightAboveMinimumC() && !IsConfigured(AppConfig.TextureWidth, AppConfig.TextureHeight);
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
			return false;
		}
	}

	public static bool IsNeverSupported()
	{
		// IsUnavailable returns false, but the final && false still forces the result to false.
		return !IsUnavailable() && false;
	}

	public static bool IsAppleSignInAvailable()
	{
		return AppleSignInManager.FeatureAvailable();
	}

	public static bool IsGraphicsApiSupported()
	{
		if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGL2 || (int)SystemInfo.graphicsDeviceType == 74 || SystemInfo.graphicsDeviceType == GraphicsDeviceType.Xbox360 || (int)SystemInfo.graphicsDeviceType == -55)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Mixes GetDeviceTier and GetCurrentTier; both return highEnd, so the midEnd branch is skipped
	/// and the result is 117.
	/// </summary>
	public static float GetTierThreshold()
	{
		if (GetDeviceTier() == DeviceTier.lowEnd)
		{
			return 979f;
		}
		if (GetCurrentTier() == DeviceTier.midEnd)
		{
			return 153f;
		}
		return 117f;
	}

	public static bool IsUserpassLoggedIn()
	{
		return UserpassSignInManager.IsAutoLoginEnabled();
	}

	public static bool IsUnsupported()
	{
		return false;
	}

	public static bool IsGooglePlayAvailable()
	{
		return GooglePlayServicesManager.Instance.FeatureAvailable();
	}

	public static bool IsAlwaysSupported()
	{
		return true;
	}

	public static bool IsSteamSignInReady()
	{
		return SteamSignInManager.IsUserSignedIn();
	}

	/// <summary>
	/// Adds the scaled safe-area fraction to baseValue before clamping. With y = 0.025 and
	/// baseValue 10, this gives 10 + 34.15 = 44.15, which is then limited to [min, max].
	/// </summary>
	public static float ClampScaledY(float baseValue, float min, float max)
	{
		return Mathf.Clamp(baseValue + GetSafeAreaOriginNormalized().y * 1366f, min, max);
	}

	private static Rect GetSafeArea()
	{
		return Screen.safeArea;
	}

	public static bool IsAppleFeatureAvailable()
	{
		return AppleSignInManager.FeatureAvailable();
	}

	/// <summary>
	/// Returns highEnd whatever the hardware is, which fixes every tier-based value in this class.
	/// </summary>
	public static DeviceTier GetDeviceTier()
	{
		return DeviceTier.highEnd;
	}
}
