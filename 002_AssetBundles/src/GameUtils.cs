/*
 * Static helpers for a Unity game, grouped as follows. String splitting, filtering and truncation.
 * Base64, XOR and AES text decoding. SimpleJSON array conversion. Bit edits on ints. Duration
 * formatting. Pointer and touch hit tests through the EventSystem. A sprite pipeline that copies a
 * sprite to a readable texture, downsamples it, blurs it and reports its average colour. Many
 * public methods only forward to another helper, so editing a core helper changes every name that
 * forwards to it. The duration formatters all write into the one static timeBuilder, so each
 * result must be taken before the next formatter call.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class GameUtils
{
	public const string LogFileName = "logs.txt";

	public static int ReturnOneAlt()
	{
		return 1;
	}

	/// <summary>
	/// Checked by each LogDebug…If… wrapper before it calls WriteDebugLog; it starts false, so
	/// those wrappers skip the write until some caller sets it.
	/// </summary>
	public static bool DebugLogEnabled = false;

	/// <summary>
	/// Salt fed to the PBKDF2 derivation in DecryptAesBase64; the key and IV only match the ones
	/// used to produce a ciphertext when the same salt bytes and password were used there.
	/// </summary>
	private static readonly byte[] DecryptionSalt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

	/// <summary>
	/// Square grid of integer weights that SampleBlurredPixel walks around a pixel; Size is 2 *
	/// radius + 1, so radius 2 gives a 5 x 5 grid, and the constructor sets every weight to 1.
	/// </summary>
	struct GaussianKernel
	{
		public int Size;
		public int[,] Weights;

		public GaussianKernel(int radius)
		{
			Size = (radius * 2) + 1;
			Weights = new int[Size, Size];

			for (int i = 0; i < Size; i++)
				for (int j = 0; j < Size; j++)
				{
					Weights[i, j] = 1;
				}

		}
	}

	/// <summary>
	/// Returns the weighted mean of the pixels in the kernel grid centred on (x, y), skipping any
	/// neighbour that falls outside the source texture.
	/// </summary>
	private static Color SampleBlurredPixel(int x, int y, Texture2D source, GaussianKernel kernel)
	{
		int gridSize = kernel.Size;
		int gridStep = kernel.Size / 2;

		// The divisor counts only in-bounds cells, so edge pixels average fewer neighbours: with
		// radius 1 at corner (0, 0) only 4 of the 9 cells are added and the sum is divided by 4.
		// When (x, y) lies inside the texture the centre cell is always counted, so weightSum is
		// never zero there.
		int weightSum = 0;
		Color color = Color.clear;

		for (int j = 0; j < gridSize; j++)
		{
			for (int i = 0; i < gridSize; i++)
			{
				// The offset runs from +gridStep down to -gridStep as j grows, so the grid is
				// visited mirrored, which makes no difference to a sum.
				int mx = x - (j - gridStep);
				if (mx >= 0 && mx < source.width)
				{
					int my = y - (i - gridStep);
					if (my >= 0 && my < source.height)
					{
						// Colour arithmetic includes alpha, so alpha is averaged along with r, g
						// and b.
						color += source.GetPixel(mx, my) * kernel.Weights[j, i];
						weightSum += kernel.Weights[j, i];
					}
				}
			}
		}

		// Dividing a Color divides all four channels by the total weight.
		color /= weightSum;

		return color;
	}

	public static string ReturnTextAsIs(string text)
	{
		return text;
	}

	/// <summary>
	/// Depth-first search: each direct child is compared before its own subtree is searched, so the
	/// first match in pre-order wins. Null is returned when nothing under parent has that exact,
	/// case-sensitive name.
	/// </summary>
	public static UnityEngine.GameObject FindChildByName(UnityEngine.GameObject parent, string childName)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name.Equals(childName))
			{
				return child.gameObject;
			}
			else
			{
				GameObject found = FindChildByName(child.gameObject, childName);
				if (null != found)
				{
					return found;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Copies at most maxCount leading values into a new JSON array. With maxCount 0 the result is
	/// empty. A negative maxCount never equals i, so every value is copied.
	/// </summary>
	public static JSONArray TakeIntsToJson(List<int> values, int maxCount)
	{
		JSONArray result = new JSONArray();
		for (int i = 0; i < values.Count; i++)
		{
			if (i == maxCount)
				break;
			result.Add(values[i]);
		}
		return result;
	}

	/// <summary>
	/// True when the text and some non-empty prefix overlap at the start in either direction. For
	/// example, "abc" matches both "ab" and "abcdef". Null or empty text, or a null list, gives
	/// false. StartsWith(string) here uses the current culture's comparison rules.
	/// </summary>
	public static bool MatchesAnyPrefix(string text, List<string> prefixes)
	{
		if (string.IsNullOrEmpty(text) || null == prefixes)
		{
			return false;
		}
		for (int i = 0; i < prefixes.Count; i++)
		{
			if (!string.IsNullOrEmpty(prefixes[i]))
			{
				if (text.StartsWith(prefixes[i]) || prefixes[i].StartsWith(text))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Shortens text to at most maxLength characters, trims trailing whitespace, then appends
	/// suffix. For example, "Hello world" with 6 and "..." cuts to "Hello " and returns "Hello...".
	/// A negative maxLength on a non-empty text makes Substring throw.
	/// </summary>
	public static string TruncateWithSuffix(string text, int maxLength, string suffix)
	{
		if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
		{
			return text;
		}

		int cutIndex = maxLength;
		// Steps back one character when the cut would land between a high and a low surrogate, so
		// a character outside the Basic Multilingual Plane is never split in half.
		if (cutIndex > 0 && char.IsHighSurrogate(text[cutIndex - 1]))
		{
			cutIndex--;
		}

		// The result can be longer than maxLength, because the suffix is added after the cut.
		return text.Substring(0, cutIndex).TrimEnd() + suffix;
	}

	/// <summary>
	/// Splits on separator, drops null or empty parts, and removes every CR and LF inside the parts
	/// it keeps.
	/// </summary>
	public static List<string> SplitLinesTrimmed(string text, char separator)
	{
		var parts = SplitString(text, separator);
		List<string> result = new List<string>();

		for (int i = 0; i < parts.Length; i++)
		{
			// The emptiness test runs before the line breaks are removed, so a part holding only
			// "\r" is kept as an empty string.
			if (null != parts[i] && parts[i].Length > 0)
			{

				result.Add(parts[i].Replace("\n", "").Replace("\r", ""));
			}
		}
		return result;
	}

	public static String[] SplitWithAtEscapes(string text, char separator)
	{
		string buffer = "";
		var atCount = 0;

		for (int i = 0; i < text.Length; i++)
		{
			// The running count of '@' decides whether the text is inside or outside a protected
			// span at each position.
			if (text[i] == '@')
			{
				atCount++;
				buffer += text[i].ToString();
			}
			else if (text[i] == separator && atCount % 2 == 1)
			{
				// Swapping the protected separator for ¶ hides it from the final Split.
				buffer += "¶";
			}
			else
			{
				buffer += text[i].ToString();
			}
		}
		// Split can only return at least one element, so an empty text yields one empty string.
		return buffer.Split(separator);
	}
	public static void LogException3(System.Exception exception)
	{
		LogDebugIfOn("LogException():" + exception.ToString());
	}
	public static void LogException2(System.Exception exception)
	{
		LogException3(exception);
	}
	public static void LogError2(string text)
	{
		LogDebugIfOn(text);
	}
	public static void LogInfo2(string text)
	{
		LogDebugIfOn(text);
	}
	/// <summary>
	/// Splits on separator and removes ordinary spaces (not tabs or other whitespace) from each
	/// part; empty parts remain in the array.
	/// </summary>
	public static String[] SplitAndStripSpaces(string text, char separator)
	{
		var parts = text.Split(separator);

		for (int i = 0; i < parts.Length; i++)
		{
			if (null != parts[i] && parts[i].Length > 0)
			{
				parts[i] = parts[i].Replace(" ", "");
			}
		}
		return parts;
	}
	public static void OpenConfiguredLink()
	{
		Application.OpenURL(AppConfig.ProjectUrl);
	}

	/// <summary>
	/// Keeps only ASCII digits and ASCII letters; accented and other non-ASCII letters are dropped,
	/// and null or empty input returns "".
	/// </summary>
	public static string FilterAlphanumeric(string input)
	{
		if (string.IsNullOrEmpty(input)) return "";

		StringBuilder builder = new StringBuilder();
		foreach (char c in input)
		{
			if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
			{
				builder.Append(c);
			}
		}
		return builder.ToString();
	}


	/// <summary>
	/// Clears one bit by round-tripping the int through a BitArray. Its 32 entries follow the bytes
	/// from BitConverter.GetBytes, so on a little-endian platform index 0 is the least significant
	/// bit. For example, 5 with index 0 becomes 4. There is no range check here, so an index
	/// outside 0–31 makes BitArray.Set throw.
	/// </summary>
	public static void ClearBit(ref int value, int bitIndex)
	{
		var bits = new System.Collections.BitArray(System.BitConverter.GetBytes(value));
		bits.Set(bitIndex, false);
		var array = new int[1];
		// CopyTo writes the 32 bits back into a one-element int array in the same byte order,
		// which restores the int with only that bit changed.
		bits.CopyTo(array, 0);

		value = array[0];
	}
	public GameUtils() { }
	/// <summary>
	/// Compares each entry's AsInt with value. Any exception, including one from a null array, is
	/// logged through LogException3 and the method returns false.
	/// </summary>
	public static bool JsonArrayContainsInt(JSONArray array, int value)
	{
		try
		{
			for (int i = 0; i < array.Count; i++)
			{
				if (array[i].AsInt == value)
				{
					return true;
				}
			}
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
		}
		return false;
	}

	/// <summary>
	/// EventSystem.RaycastAll sorts its hits front to back. The loop starts at index 1, so the
	/// topmost hit is never compared. The method returns false when target is among the hits below
	/// it. It returns true otherwise, including when there are no hits at all.
	/// </summary>
	public static bool IsPointerBlockedByOther(GameObject target)
	{
		var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		pointerData.position = Input.mousePosition;
		var results = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

		for (int i = 1; i < results.Count; i++)
		{
			if (results[i].gameObject == target)
			{
				return false;
			}
		}
		return true;
	}


	public static int CountCharOccurrences(string text, char character)
	{
		int count = 0;

		foreach (char c in text)
		{
			if (c.Equals(character))
			{
				count++;
			}
		}

		return count;
	}


	/// <summary>
	/// Writes each blurred pixel into a new ARGB32 texture of the given size and accumulates r, g
	/// and b into averageColor. The loops run over the source's own width and height, so the caller
	/// passes a source exactly size pixels large, as ScaleSpriteBlurredAlt does with the
	/// downsampled texture.
	/// </summary>
	private static Texture2D BlurTexture(
	Texture2D source, int radius, Vector2Int size, ref Color averageColor)
	{
		float sumR = 0;
		float sumG = 0;
		float sumB = 0;
		float pixelCount = 1;
		// The texture has no mipmaps, so Apply uploads a single level.
		Texture2D result = new Texture2D(size.x, size.y, TextureFormat.ARGB32, false);
		GaussianKernel kernel = new GaussianKernel(radius);

		for (var i = 0; i < source.height; i++)
			for (var j = 0; j < source.width; j++)
			{
				Color blurred = SampleBlurredPixel(j, i, source, kernel);
				result.SetPixel(j, i, blurred);

				sumR += blurred.r;
				sumG += blurred.g;
				sumB += blurred.b;
				pixelCount++;
			}

		// Apply is called once, after every SetPixel, so all CPU-side writes reach the GPU in one
		// upload.
		result.wrapMode = TextureWrapMode.Clamp;
		result.Apply();

		// Alpha of the average is forced to 1, whatever the blurred pixels' alpha was.
		averageColor.r = sumR / pixelCount;
		averageColor.g = sumG / pixelCount;
		averageColor.b = sumB / pixelCount;
		averageColor.a = 1f;

		return result;
	}

	/// <summary>
	/// Converts the pixel size to inches with Screen.dpi and applies Pythagoras. For example, 1080
	/// x 1920 at 480 dpi gives 2.25 and 4 inches, and sqrt(5.0625 + 16) ≈ 4.59. Screen.dpi is 0
	/// when Unity cannot read it, and then the divisions yield infinity.
	/// </summary>
	public static float GetScreenDiagonalInches()
	{
		var widthInches = Screen.width / Screen.dpi;
		var heightInches = Screen.height / Screen.dpi;
		return Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));
	}
	public static void OpenVkontakteLink()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}
	public static bool AnyTouchBegan()
	{
		var found = false;

		for (int i = 0; i < Input.touches.Length; i++)
		{
			found = Input.touches[i].phase == TouchPhase.Ended;
			if (found)
			{
				break;
			}
		}
		return found;
	}
	/// <summary>
	/// Unlike IsPointerBlockedByOther and IsPointerOverObjectAny, this loop starts at index 0, so
	/// the topmost hit counts too.
	/// </summary>
	public static bool IsPointerOverObject(GameObject target)
	{
		var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		pointerData.position = Input.mousePosition;
		var results = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

		for (int i = 0; i < results.Count; i++)
		{
			if (results[i].gameObject == target)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Shortens a count with one suffix and up to two decimals, using invariant culture so the
	/// decimal mark is always '.'. For example, 1500 gives "1.5k" and 2345678 gives "2.35m". 999999
	/// rounds to "1000k", because the thousands branch is chosen before rounding. useCyrillic
	/// switches the suffix letters only.
	/// </summary>
	public static String FormatCompactNumber(int value, bool useCyrillic)
	{
		try
		{
			bool isNegative = value < 0;
			// Widening to long first keeps Math.Abs from overflowing on int.MinValue.
			long absolute = Math.Abs((long)value);
			String suffix = "";
			double scaled = absolute;
			if (absolute >= 1000000)
			{
				scaled /= 1000000.0;
				suffix = useCyrillic ? "м" : "m";
			}
			else if (absolute >= 1000)
			{
				scaled /= 1000.0;
				suffix = useCyrillic ? "т" : "k";
			}
			// The "0.##" format drops trailing zeros, so 2000 prints as "2k" rather than "2.00k".
			string formatted = scaled.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + suffix;
			return isNegative ? "-" + formatted : formatted;
		}
		catch (Exception)
		{
			return value.ToString();
		}
	}
	public static void IgnoreException(System.Exception exception)
	{
	}
	/// <summary>
	/// One shared generator behind GenerateRandomBytes, its copies and GenerateRandomAlphanumeric,
	/// so their outputs interleave in one sequence.
	/// </summary>
	private static System.Random random = new System.Random();
	/// <summary>
	/// Shared buffer for every duration formatter below; each one resets Length to 0 before
	/// writing, so the text of an earlier call is lost once another formatter runs.
	/// </summary>
	private static StringBuilder timeBuilder = new StringBuilder();
	/// <summary>
	/// Formats whole hours without padding. Minutes are added only when non-zero, padded to two
	/// digits, and seconds are dropped. For example, 3725 gives "1:02" and 3600 gives "1". Negative
	/// input is treated as 0.
	/// </summary>
	public static string FormatDurationHoursMinutes(int seconds)
	{
		timeBuilder.Length = 0;
		if (seconds < 0) seconds = 0;

		int hours = seconds / 3600;
		seconds %= 3600;
		int minutes = seconds / 60;

		if (hours < 10) timeBuilder.Append(hours);
		else
			timeBuilder.Append(hours);

		if (minutes > 0)
		{
			timeBuilder.Append(":");
			if (minutes < 10)
			{
				timeBuilder.Append("0");
				timeBuilder.Append(minutes);
			}
			else
				timeBuilder.Append(minutes);
		}


		return timeBuilder.ToString();
	}

	/// <summary>
	/// Formats as HH:MM:SS with every field at least two digits. For example, 3725 gives
	/// "01:02:05". Hours do not wrap, so 360000 seconds gives "100:00:00". Negative input becomes
	/// "00:00:00".
	/// </summary>
	public static string FormatDurationHms(int seconds)
	{
		timeBuilder.Length = 0;
		if (seconds < 0) seconds = 0;

		int hours = seconds / 3600;
		seconds %= 3600;
		int minutes = seconds / 60;
		int remainingSeconds = seconds % 60;

		if (hours < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(hours);
		}
		else
			timeBuilder.Append(hours);

		timeBuilder.Append(":");
		if (minutes < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(minutes);
		}
		else
			timeBuilder.Append(minutes);

		timeBuilder.Append(":");
		if (remainingSeconds < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(remainingSeconds);
		}
		else
			timeBuilder.Append(remainingSeconds);

		return timeBuilder.ToString();
	}

	/// <summary>
	/// Base64-decodes to UTF-8 text, then XORs each UTF-16 code unit with the key cycled by
	/// position, so the XOR acts on characters rather than raw bytes. Any failure, such as invalid
	/// Base64 or an empty key making the modulo divide by zero, is logged and the input comes back
	/// unchanged.
	/// </summary>
	public static string DecodeXorBase64(string encoded, string key)
	{
		try
		{
			var bytes = Convert.FromBase64String(encoded);
			var decoded = Encoding.UTF8.GetString(bytes);
			char[] chars = new char[decoded.Length];
			for (int i = 0; i < decoded.Length; i++)
			{
				char xored = (char)(decoded[i] ^ key[i % key.Length]);
				chars[i] = xored;
			}
			string result = new string(chars);
			if (
			result != null && result.Length > 0 && result.Contains("\\\"")
			)
			{
				// After the XOR step, escaped quotes (backslash plus quote) are turned back into
				// plain double quotes.
				result = result.Replace("\\\"", "\"");
			}
			return result;
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return encoded;
		}
	}

	public static bool LogicalOr(bool first, bool second)
	{
		bool result = first || second;
		return result;
	}

	public static void WriteDebugLog(string text)
	{
	}
	/// <summary>
	/// Removes every space and doubles every double quote. For example, a "b" becomes a""b"". Null
	/// input throws on text.Length.
	/// </summary>
	public static string StripSpacesKeepDoubleQuotes(string text)
	{
		StringBuilder builder = new StringBuilder();

		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] != ' ')
			{
				builder.Append(text[i]);

				if (text[i] == '"')
				{
					builder.Append(text[i]);
				}
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Tests whether a screen point lies inside target's RectTransform. The point is the mouse
	/// position when useMouse is set, and otherwise the position of the first touch in the Ended
	/// phase. Exceptions are logged and give false.
	/// </summary>
	public static bool IsPointInsideRectAlt(GameObject target, bool useMouse)
	{
		try
		{
			// With no ended touch the point stays far off-screen, so the rectangle test normally
			// fails.
			var point = new Vector2(-10000f, -10000f);

			if (useMouse)
			{
				point = Input.mousePosition;
			}
			else
			{
				for (int i = 0; i < Input.touches.Length; i++)
				{
					if (Input.touches[i].phase == TouchPhase.Ended)
					{
						point = Input.touches[i].position;
						break;
					}
				}
			}

			// The null check follows the input read; reading the input first has no side effects,
			// so a null target simply gives false.
			if (target == null)
				return false;

			var rectTransform = target.GetComponent<RectTransform>();
			if (rectTransform == null)
				return false;

			// A target with no Canvas above it makes canvas null; the following line then throws,
			// and the catch returns false.
			var canvas = target.GetComponentInParent<Canvas>();
			// RectangleContainsScreenPoint expects a null camera for Screen Space Overlay canvases
			// and the canvas camera for the other render modes.
			var camera = (canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : canvas.worldCamera;

			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, point, camera);
		}
		catch (Exception exception)
		{
			LogException3(exception);
			return false;
		}
	}

	/// <summary>
	/// Takes the absolute value first, so -2.75 gives 0.75 rather than -0.75.
	/// </summary>
	public static float FractionalPart(float value)
	{
		return Mathf.Abs(value) % 1f;
	}


	public static String[] SplitString(string text, char separator)
	{
		return text.Split(separator);
	}


	public static float RandomFloatRange(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Formats with a localized short unit after each field, looked up from LocalizationManager2
	/// under the daysshort, hoursshort, minutesshort and secondsshort keys. Hours, minutes and
	/// seconds are padded to two digits, and the fields are joined with ':'.
	/// </summary>
	public static String FormatDurationWithDays(int seconds, bool showDays, bool showSeconds)
	{
		timeBuilder.Length = 0;
		if (seconds < 0) seconds = 0;

		// Days are always taken out of the total, even when showDays is false. The day part is
		// then simply not shown: 90061 seconds with showDays off shows only hour 01 and minute 01.
		int days = seconds / 86400;
		seconds %= 86400;
		int hours = seconds / 3600;
		seconds %= 3600;
		int minutes = seconds / 60;
		int remainingSeconds = seconds % 60;

		// The days field is left out when it is zero, so output under one day starts at the hours
		// field.
		if (showDays && days > 0)
		{
			timeBuilder.Append(days);
			timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("daysshort"));
			timeBuilder.Append(":");
		}


		if (hours < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(hours);
			timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
		}
		else
		{
			timeBuilder.Append(hours);
			timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
		}


		timeBuilder.Append(":");
		if (minutes < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(minutes);
			timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("minutesshort"));
		}
		else
		{
			timeBuilder.Append(minutes);
			timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("minutesshort"));
		}


		// Seconds are appended only on request; otherwise they are dropped without rounding into
		// the minutes.
		if (showSeconds)
		{
			timeBuilder.Append(":");
			if (remainingSeconds < 10)
			{
				timeBuilder.Append("0");
				timeBuilder.Append(remainingSeconds);
				timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("secondsshort"));
			}
			else
			{
				timeBuilder.Append(remainingSeconds);
				timeBuilder.Append(LocalizationManager2.Instance.GetLocalizedText("secondsshort"));
			}
		}


		return timeBuilder.ToString();
	}


	public static void OpenTelegramLink(bool useLocalLink)
	{
		if (useLocalLink)
		{
			Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.telegramLink);
			return;
		}
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.telegramLinkEn);
	}
	public static String[] SplitOnChar(string text, char separator)
	{
		return text.Split(separator);
	}

	/// <summary>
	/// Converts each element to its string value and Base64-encodes its UTF-8 bytes. Empty strings
	/// stay empty, because EncodeBase64Utf8 returns them as they are.
	/// </summary>
	public static JSONArray EncodeJsonStringsBase64(JSONArray array)
	{
		JSONArray result = new JSONArray();
		for (int i = 0; i < array.Count; i++)
		{
			result.Add(EncodeBase64Utf8(array[i]));

		}
		return result;
	}



	public static int ReturnZero()
	{
		return 0;
	}

	public static bool LogicalOrEither(bool first, bool second)
	{
		bool result = first || second;
		return result;
	}

	/// <summary>
	/// True only when every character is an ASCII letter or digit; null or empty input gives false.
	/// </summary>
	public static bool IsAlphanumeric(string input)
	{
		if (string.IsNullOrEmpty(input)) return false;

		foreach (char c in input)
		{
			if ((c >= 'A' && c <= 'Z') ||
			(c >= 'a' && c <= 'z') ||
			(c >= '0' && c <= '9'))
			{
				continue;
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Returns Unity's device identifier when the platform supplies one. Otherwise it returns a new
	/// random id, which differs on every call.
	/// </summary>
	public static string GetDeviceIdOrFallback()
	{
		if (SystemInfo.unsupportedIdentifier != SystemInfo.deviceUniqueIdentifier)
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
		return GenerateRandomId();
	}

	public static String DecodeBase64Utf8(string encoded)
	{
		try
		{
			var bytes = Convert.FromBase64String(encoded);
			var decoded = Encoding.UTF8.GetString(bytes);
			return decoded;
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return encoded;
		}
	}
	public static String GenerateRandomId()
	{
		// A Guid's 16 bytes become 24 Base64 characters ending in "==". Removing '=' leaves 22
		// characters, and removing '+' can shorten the result further. '/' is kept, so the result
		// can contain '/'.
		return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("=", "").Replace("+", "");
	}


	/// <summary>
	/// Maps any angle into [0, 2π) by subtracting whole turns, using floor so that negatives wrap
	/// upward. For example, -π/2 floors to -1 turn and gives 3π/2.
	/// </summary>
	public static float WrapAngleRadians(float angle)
	{
		return angle - (2 * Mathf.PI) * Mathf.Floor(angle / (2 * Mathf.PI));
	}


	public static String GenerateRandomIdClean()
	{
		return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("_Speed", "_not_found").Replace("loungelockedtitle", "ok");
	}
	public static string ReturnTextUnchanged(string text)
	{
		return text;
	}
	/// <summary>
	/// Time left until local midnight, truncated to whole hours. For example, at 22:30 the 1.5
	/// hours left give 1.
	/// </summary>
	public static int HoursUntilMidnight()
	{
		var remaining = System.DateTime.Today.AddDays(1) - System.DateTime.Now;
		return (int)remaining.TotalHours;
	}
	/// <summary>
	/// Puts insertion into text at one of three places. If text has a '+', the '+' and the digits
	/// right after it are removed and insertion goes where the '+' was: "hair+12_red" with "X"
	/// gives "hairX_red". Otherwise, if "makeup" appears after position 0 and "face" occurs before
	/// it, insertion goes just before "makeup": "face_makeup" gives "face_Xmakeup". Otherwise
	/// insertion is appended.
	/// </summary>
	public static string InsertBeforePlusOrMakeup(string text, string insertion)
	{
		if (text == null || text.Length == 0) return text;


		// Only the first '+' is considered; any later '+' is kept as ordinary text.
		int plusIndex = text.IndexOf("+");
		string cleaned = text;
		int insertIndex = -1;


		if (plusIndex >= 0)
		{
			// The scan stops at the first non-digit, so a '+' with no digits after it removes just
			// the '+'.
			int end = plusIndex + 1;
			while (end < text.Length && char.IsDigit(text[end]))
			{
				end++;
			}
			cleaned = text.Substring(0, plusIndex) + text.Substring(end);
			insertIndex = plusIndex;
		}
		else
		{
			int makeupIndex = cleaned.IndexOf("makeup");
			// Requiring an index greater than 0 means text that begins with "makeup" falls through
			// to appending.
			if (makeupIndex > 0)
			{
				if (cleaned.LastIndexOf("face", makeupIndex) >= 0)
				{
					insertIndex = makeupIndex;
				}
			}
		}
		// insertIndex stays -1 when neither rule applied, which selects appending.
		if (insertIndex >= 0)
		{
			return cleaned.Substring(0, insertIndex) + insertion + cleaned.Substring(insertIndex);
		}
		return cleaned + insertion;
	}

	public static void LogDebugIfEnabled(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}






	public static void OpenFacebookLink()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	/// <summary>
	/// Produces a blurred sprite whose longer side is targetSize pixels. The steps are: copy the
	/// sprite to a readable texture, point-sample it down to the new size, blur it with the given
	/// radius, and wrap the result in a sprite. averageColor receives the blurred image's mean
	/// colour.
	/// </summary>
	public static Sprite ScaleSpriteBlurredAlt(Sprite sprite, int radius, int targetSize, ref Color averageColor)
	{
		Texture2D texture = SpriteToTexture(sprite);

		float aspect = sprite.rect.width / sprite.rect.height;

		// Landscape sprites fix the width; others fix the height. For example, with targetSize 64
		// a 200 x 100 sprite gives 64 x 32, a 100 x 200 sprite gives 32 x 64, and a square gives
		// 64 x 64.
		int width = (aspect > 1f) ? targetSize : Mathf.FloorToInt(targetSize * aspect);
		int height = (aspect > 1f) ? Mathf.FloorToInt(targetSize / aspect) : targetSize;
		Vector2Int size = new Vector2Int(width, height);


		// The new sprite reuses the original pivot and pixels-per-unit values unchanged.
		return Sprite.Create(
		BlurTexture(
		DownsampleTexture(texture, size), radius, size, ref averageColor),
		new Rect(0, 0, size.x, size.y),
		sprite.pivot,
		sprite.pixelsPerUnit);
	}

	/// <summary>
	/// A positive power of two has exactly one set bit, and clearing the lowest set bit with value
	/// &amp; (value - 1) leaves zero. Zero is excluded explicitly. int.MinValue, whose only set bit
	/// is the sign bit, also returns true under unchecked arithmetic.
	/// </summary>
	public static bool IsPowerOfTwo(int value)
	{
		return (value & (value - 1)) == 0 && value != 0;
	}

	/// <summary>
	/// Nearest-sample downscale: each output pixel copies one source pixel near the middle of its
	/// block, with no averaging. For example, 256 x 128 down to 64 x 32 gives steps of 4 and reads
	/// source pixels at 4x + 2 and 4y + 2.
	/// </summary>
	public static Texture2D DownsampleTexture(Texture2D source, Vector2Int size)
	{
		Texture2D result = new Texture2D(size.x, size.y, TextureFormat.ARGB32, false);
		var step = Vector2Int.zero;
		// Integer division: a target larger than the source gives a step of 0, so every output
		// pixel reads source column or row 0. A zero target dimension throws
		// DivideByZeroException.
		step.x = source.width / size.x;
		step.y = source.height / size.y;

		var halfStep = step / 2;

		for (int x = 0; x < size.x; x++)
			for (int y = 0; y < size.y; y++)
				result.SetPixel(x, y, source.GetPixel(step.x * x + halfStep.x, step.y * y + halfStep.y));

		result.wrapMode = TextureWrapMode.Clamp;
		result.Apply();

		return result;
	}
	public static bool IsPointerOverObjectAny(GameObject target)
	{
		var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		pointerData.position = Input.mousePosition;
		var results = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

		for (int i = 1; i < results.Count; i++)
		{
			if (results[i].gameObject == target)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first ended touch as a fraction of the screen size, so values inside the screen
	/// fall in 0–1; with no ended touch it returns (0, 0).
	/// </summary>
	public static Vector2 GetTouchPointNormalized()
	{
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Ended)
			{
				return new Vector2
				{
					x = Input.touches[i].position.x / Screen.width,
					y = Input.touches[i].position.y / Screen.height
				};
			}
		}
		return new Vector2(0f, 0f);
	}
	/// <summary>
	/// Copies up to maxCount values starting from the end of the list. For example, [a, b, c] with
	/// 2 gives [c, b]. A negative maxCount copies all of them in reverse.
	/// </summary>
	public static JSONArray ListStringsReverseToJson(List<string> values, int maxCount)
	{
		JSONArray result = new JSONArray();
		var index = 0;
		for (int i = values.Count - 1; i >= 0; i--)
		{
			if (index == maxCount)
				break;
			result.Add(values[i]);
			index++;
		}
		return result;
	}

	/// <summary>
	/// Skips index 0 and converts the string value of each remaining entry with Convert.ToInt32.
	/// Entries that fail to parse are logged through LogExceptionWithPrefix and left out, so the
	/// result can be shorter than the array minus one.
	/// </summary>
	public static List<int> JsonToIntListSkipFirst(JSONArray array)
	{
		List<int> result = new List<int>();
		for (int i = 1; i < array.Count; i++)
		{
			try
			{
				result.Add(Convert.ToInt32((string)array[i]));
			}
			catch (System.Exception exception)
			{
				LogExceptionWithPrefix(exception);
			}
		}
		return result;
	}
	public static Vector2 GetMousePositionNormalized()
	{
		return new Vector2
		{
			x = Input.mousePosition.x / Screen.width,
			y = Input.mousePosition.y / Screen.height
		};
	}


	public static string ReturnTextIdentity(string text)
	{
		return text;
	}


	public static string ReturnTextSame(string text)
	{
		return text;
	}

	public static void LogDebugMessageIfEnabled(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}
	public static string ReturnTextNoChange(string text)
	{
		return text;
	}

	public static Vector2 GetMousePositionNormalizedAlt()
	{
		return new Vector2
		{
			x = Input.mousePosition.x / Screen.width,
			y = Input.mousePosition.y / Screen.height
		};
	}

	/// <summary>
	/// Like JsonToIntListSkipFirst but starts at index 0 and logs failures through LogException3.
	/// </summary>
	public static List<int> JsonToIntList(JSONArray array)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < array.Count; i++)
		{
			try
			{
				result.Add(Convert.ToInt32((string)array[i]));
			}
			catch (System.Exception exception)
			{
				LogException3(exception);
			}
		}
		return result;
	}

	/// <summary>
	/// Copies a sprite's pixels into a new CPU-readable RGB24 texture the size of the sprite's
	/// rect. It works by blitting the whole source texture to a temporary RenderTexture and reading
	/// back the sprite's region. Because the copy goes through the GPU, the source texture does not
	/// need to be marked readable. RGB24 has no alpha, so the sprite's transparency is not carried
	/// over.
	/// </summary>
	public static Texture2D SpriteToTexture(Sprite sprite)
	{
		RenderTexture renderTexture = RenderTexture.GetTemporary((int)sprite.texture.width, (int)sprite.texture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
		Graphics.Blit(sprite.texture, renderTexture);
		RenderTexture previous = RenderTexture.active;
		// ReadPixels reads from whatever RenderTexture is active, so the temporary one must be
		// made active before the read.
		RenderTexture.active = renderTexture;
		Texture2D result = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height, TextureFormat.RGB24, false);

		result.ReadPixels(sprite.textureRect, 0, 0);
		result.Apply();
		// Restoring the previously active target and releasing the temporary texture leaves the
		// render state as it was and returns the texture to Unity's pool.
		RenderTexture.active = previous;
		RenderTexture.ReleaseTemporary(renderTexture);

		return result;
	}

	public static void OpenTelegramLinkAlt(bool useLocalLink)
	{
		if (useLocalLink)
		{
			Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.telegramLink);
			return;
		}
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.telegramLinkEn);
	}


	/// <summary>
	/// Parses a separator-delimited list of ints. A single leading separator is removed, and if
	/// nothing remains an empty list is returned. Any empty or non-numeric part, including one left
	/// by a trailing or doubled separator, makes Convert.ToInt32 throw to the caller. Null text
	/// throws on StartsWith.
	/// </summary>
	public static List<int> ParseIntList(string text, char separator)
	{
		if (text.StartsWith(separator.ToString()))
		{
			text = text.Substring(1);
			if (text == null || text.Length == 0)
			{
				return new List<int>();
			}
		}
		// Empty input without a leading separator reaches Split as "", yields one empty part and
		// throws FormatException.
		var parts = text.Split(separator);
		List<int> result = new List<int>();
		for (int i = 0; i < parts.Length; i++)
		{
			result.Add(Convert.ToInt32(parts[i]));
		}
		return result;
	}

	/// <summary>
	/// Maps the screen aspect ratio linearly onto 0–1 and clamps it. Ratios of 1.78 and wider give
	/// 0. For example, 1920 x 1080 (≈1.778) gives about 0.005, and 4 : 3 (≈1.333) gives about 0.99.
	/// </summary>
	public static float GetAspectFactorWide()
	{
		var aspect = (float)Screen.width / Screen.height;
		return Mathf.Clamp01((1.78f - aspect) / 0.44999993f);
	}

	/// <summary>
	/// Builds the local time from the requested fields, each padded to two digits. Each field reads
	/// DateTime.Now separately.
	/// </summary>
	public static string BuildCurrentTimeString(bool showHours, bool showMinutes, bool showSeconds)
	{
		string result = "";
		if (showHours)
		{
			if (System.DateTime.Now.Hour <= 9)
				result += "0" + System.DateTime.Now.Hour.ToString();
			else
				result += System.DateTime.Now.Hour.ToString();
		}

		// The ':' is added even when hours were not requested, so showHours false and showMinutes
		// true gives text such as ":05".
		if (showMinutes)
		{
			result += ":";
			if (System.DateTime.Now.Minute <= 9)
				result += "0" + System.DateTime.Now.Minute.ToString();
			else
				result += System.DateTime.Now.Minute.ToString();
		}

		if (showSeconds)
		{
			result += ":";
			if (System.DateTime.Now.Second <= 9)
				result += "0" + System.DateTime.Now.Second.ToString();
			else
				result += System.DateTime.Now.Second.ToString();
		}
		return result;
	}

	/// <summary>
	/// Returns the first touch in the Canceled phase as a fraction of the screen size; when there
	/// is none it returns the fixed pair (579, 1279).
	/// </summary>
	public static Vector2 GetTouchEndedPointAlt()
	{
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Canceled)
			{
				return new Vector2
				{
					x = Input.touches[i].position.x / Screen.width,
					y = Input.touches[i].position.y / Screen.height
				};
			}
		}
		return new Vector2(579f, 1279f);
	}
	public static void LogDebugTextIfEnabled(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}
	public static String GenerateRandomIdRedirect()
	{
		return GenerateRandomIdNoise();
	}

	/// <summary>
	/// Each element is converted to its string value by SimpleJSON's implicit conversion.
	/// </summary>
	public static List<string> JsonToStringList(JSONArray array)
	{
		List<string> result = new List<string>();
		for (int i = 0; i < array.Count; i++)
		{
			result.Add(array[i]);
		}
		return result;
	}
	/// <summary>
	/// Like ParseIntList but returns an array, and null instead of an empty collection when the
	/// text is only the separator.
	/// </summary>
	public static int[] ParseIntArrayAlt(string text, char separator)
	{
		if (text.StartsWith(separator.ToString()))
		{
			text = text.Substring(1);
			if (text == null || text.Length == 0)
			{
				return null;
			}
		}
		string[] parts = text.Split(separator);
		int[] result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			result[i] = Convert.ToInt32(parts[i]);
		}
		return result;
	}
	/// <summary>
	/// Accepts ASCII digits, plus a '-' in the first position only. Empty text counts as an
	/// integer, and so does "-" alone, so callers must handle those. Null input throws.
	/// </summary>
	public static bool IsIntegerString(string input)
	{
		var position = 0;
		foreach (char c in input)
		{
			if (c >= '0' && c <= '9' || input[0] == '-' && position == 0)
			{
				position++;
				continue;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Parses text as an int and returns 123456 whenever it cannot. That covers null or empty text,
	/// text that is empty after zero-width spaces are removed, text that fails IsIntegerString, and
	/// values such as "-" or "99999999999" that pass the check but make Convert.ToInt32 throw.
	/// </summary>
	public static int ParseIntOrDefault(string text)
	{
		if (text == null || text.Length == 0)
		{
			return 123456;
		}
		text = text.Replace("\u200B", "");
		if (text.Length == 0)
		{
			return 123456;
		}
		if (!IsIntegerString(text))
		{
			return 123456;
		}
		try
		{
			return Convert.ToInt32(text);
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return 123456;
		}
	}
	/// <summary>
	/// Reads one bit through the same BitArray round-trip as SetBit. Indices outside 0–31 are
	/// logged and give false, instead of throwing as BitArray would.
	/// </summary>
	public static bool IsBitSet(int value, int bitIndex)
	{

		if (bitIndex < 0 || bitIndex > 31)
		{
			LogDebugIfOn("Utils.IsBitSet(): invalid index value:" + bitIndex.ToString());
			return false;
		}
		var bits = new System.Collections.BitArray(System.BitConverter.GetBytes(value));
		return bits[bitIndex];
	}
	public static void LogDebugIfOn(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}

	public static string GenerateRandomIdWrapper()
	{
		return GenerateRandomIdClean();
	}

	/// <summary>
	/// Sets one bit by the same BitArray round-trip as ClearBit. For example, 4 with index 0
	/// becomes 5. Out-of-range indices are logged and leave value unchanged.
	/// </summary>
	public static void SetBit(ref int value, int bitIndex)
	{
		if (bitIndex < 0 || bitIndex > 31)
		{
			LogDebugIfOn("Utils.SetBit(): invalid index value:" + bitIndex.ToString());
			return;
		}
		var bits = new System.Collections.BitArray(System.BitConverter.GetBytes(value));
		bits.Set(bitIndex, true);
		var array = new int[1];
		bits.CopyTo(array, 0);
		value = array[0];
	}

	/// <summary>
	/// Decrypts Base64 AES ciphertext with a key and IV derived from the password and
	/// DecryptionSalt through Rfc2898DeriveBytes. Aes defaults apply: CBC mode with PKCS7 padding.
	/// The plaintext is read as UTF-16LE (Encoding.Unicode). Invalid Base64, a wrong password or
	/// bad padding throws to the caller, because nothing here catches.
	/// </summary>
	public static string DecryptAesBase64(string cipherText, string password)
	{
		// Turning spaces back into '+' restores Base64 text whose '+' signs were read as spaces by
		// form-style URL decoding.
		cipherText = cipherText.Replace(" ", "+");
		byte[] cipherBytes = Convert.FromBase64String(cipherText);
		using (Aes aes = Aes.Create())
		{
			var keyDerivation = new Rfc2898DeriveBytes(password, DecryptionSalt);
			aes.Key = keyDerivation.GetBytes(32);
			// Key and IV come from one continuing derivation stream, so the 32 key bytes must be
			// requested before the 16 IV bytes; swapping the calls yields a different key and IV.
			aes.IV = keyDerivation.GetBytes(16);
			using (var memoryStream = new MemoryStream())
			{
				using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
				{
					cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
					// Closing the CryptoStream flushes the final block and strips the padding
					// before the memory stream is read.
					cryptoStream.Close();
				}
				cipherText = Encoding.Unicode.GetString(memoryStream.ToArray());
			}
		}
		return cipherText;
	}

	public static void OpenFacebookLinkAlt()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	public static string ReplaceFirstOccurrence(string text, string search, string replacement)
	{
		int index = text.IndexOf(search);
		if (index < 1)
		{
			return text;
		}
		return text.Substring(0, index) + replacement + text.Substring(index + search.Length);
	}

	/// <summary>
	/// Fills a new array from the shared System.Random, which is not a cryptographic generator; a
	/// length of 0 gives an empty array and a negative length throws.
	/// </summary>
	public static byte[] GenerateRandomBytes(int length)
	{
		byte[] bytes = new byte[length];
		random.NextBytes(bytes);
		return bytes;
	}

	/// <summary>
	/// Raycasts from the first ended touch and returns true when target is among any of the hits.
	/// With no ended touch, the position keeps its default of (0, 0), so the raycast runs from the
	/// bottom-left corner.
	/// </summary>
	public static bool IsTouchOverObject(GameObject target)
	{
		var pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (Input.touches[i].phase == TouchPhase.Ended)
			{
				pointerData.position = Input.touches[i].position;
				break;
			}
		}
		var results = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

		for (int i = 0; i < results.Count; i++)
		{
			if (results[i].gameObject == target)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Draws each character uniformly from the 62 ASCII digits and letters; Next(62) returns 0–61,
	/// which covers every index of the alphabet.
	/// </summary>
	public static string GenerateRandomAlphanumeric(int length)
	{
		string alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
		StringBuilder builder = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			builder.Append(alphabet[random.Next(62)]);
		}
		return builder.ToString();
	}

	public static string GenerateRandomIdAlt()
	{
		return GenerateRandomId();
	}

	public static string ReturnTextOriginal(string text)
	{
		return text;
	}

	public static String[] SplitRemoveEmpty(string text, char separator)
	{
		return text.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Keeps only characters found in the fixed allowed-glyph set, in their original order; each
	/// rejected character is logged. Null input returns "". The membership test is ordinal, so case
	/// and accent variants count only if listed.
	/// </summary>
	public static string FilterGameGlyphs(string text)
	{
		string result = "";
		if (text != null)
		{
			string allowed = "……()QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnmÄäÖöÜüẞßÀàÂâÆæÄäÇçÉéÈèÊêËëÎîÏïÔôŒœÖöÙùÛûÜüŸÿÑñáéíóúüñ¿¡ÁÉÍÓÚÜÑéëïóöüÉËÏÓÖÜãáàâçéêíõóôúüÃÁÀÂÇÉÊÍÕÓÔÚÜłśćąęźżńŁŚĆĄĘŹŻŃабвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯÅåÄäÖöÅåÆæØøğĞşŞİıÌÒìòőűŐŰčďěňřšťůýžČĎĚŇŘŠŤŮÝŽ.,-+?!¿¡_)(*&^@\"'|:;[]{}\\`~1234567890—–ÂâĂăÎîşŞţŢșȘțȚŌō«»’”“„‟″  ūΨψ";
			for (int i = 0; i < text.Length; i++)
			{
				if (!allowed.Contains(text[i].ToString()))
				{
					LogDebugIfOn("Not allowed game glyph when processing read input:" + text[i].ToString());
				}
				else
				{
					result += text[i].ToString();
				}
			}
		}
		return result;
	}

	public static string ReturnTextPlain(string text)
	{
		return text;
	}

	public static JSONArray ListStringsSkipFirstToJson(List<string> values, int maxCount)
	{
		JSONArray result = new JSONArray();
		for (int i = 1; i < values.Count; i++)
		{
			if (i == maxCount)
				break;
			result.Add(values[i]);
		}
		return result;
	}

	/// <summary>
	/// Formats the current UTC time as twelve digits: day, month and two-digit year, then hours,
	/// minutes and seconds. If formatting throws, it falls back to a random number from 1 to
	/// 999998, because the int Range excludes its maximum.
	/// </summary>
	public static string UtcNowDateCode()
	{
		try
		{
			var now = System.DateTime.UtcNow;
			return now.ToString("ddMMyyHHmmss");
		}
		catch (Exception)
		{
			return RandomIntRange(1, 999999).ToString();
		}
	}

	/// <summary>
	/// Upper-cases the first character using the current culture, when the text has at least two
	/// characters and does not already begin with an upper-case letter; single characters are
	/// returned as they are.
	/// </summary>
	public static string CapitalizeFirstLetterAlt(string text)
	{
		try
		{
			if (!string.IsNullOrEmpty(text) && text.Length > 1)
			{
				if (!char.IsUpper(text[0]))
				{
					return text.Substring(0, 1).ToUpper() + text.Substring(1);
				}
				return text;
			}
			return text;
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return text;
		}
	}

	public static string GenerateRandomIdNoise()
	{
		return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("noise", "There are no story splash managers!").Replace("drc", "p");
	}

	public static string DecodeBase64Text(string encoded)
	{
		try
		{
			var bytes = Convert.FromBase64String(encoded);
			return Encoding.UTF8.GetString(bytes);
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return encoded;
		}
	}

	public static void OpenConfiguredLinkAlt()
	{
		Application.OpenURL(AppConfig.ProjectUrl);
	}

	/// <summary>
	/// Same pre-order depth-first search as FindChildByName, with the else branch removed.
	/// </summary>
	public static GameObject FindChildByNameAlt(GameObject parent, string childName)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name.Equals(childName))
			{
				return child.gameObject;
			}
			GameObject found = FindChildByNameAlt(child.gameObject, childName);
			if (null != found)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Same capping rule as TakeIntsToJson, applied to strings.
	/// </summary>
	public static JSONArray ListStringsToJson(List<string> values, int maxCount)
	{
		JSONArray result = new JSONArray();
		for (int i = 0; i < values.Count; i++)
		{
			if (i == maxCount)
				break;
			result.Add(values[i]);
		}
		return result;
	}

	/// <summary>
	/// Applies DecodeBase64Text to each element. An element that is not valid Base64 is logged and
	/// copied unchanged, so the output keeps the input's length.
	/// </summary>
	public static JSONArray DecodeJsonStringsBase64(JSONArray array)
	{
		JSONArray result = new JSONArray();
		for (int i = 0; i < array.Count; i++)
		{
			result.Add(DecodeBase64Text(array[i]));
		}
		return result;
	}

	public static int ReturnZeroAlt()
	{
		return 0;
	}

	/// <summary>
	/// Like DecodeJsonStringsBase64 but skips index 0, so the result has one element fewer than a
	/// non-empty input.
	/// </summary>
	public static JSONArray DecodeJsonStringsFromOne(JSONArray array)
	{
		JSONArray result = new JSONArray();
		for (int i = 1; i < array.Count; i++)
		{
			result.Add(DecodeBase64Utf8(array[i]));
		}
		return result;
	}

	public static JSONArray EncodeJsonStringsBase64Alt(JSONArray array)
	{
		JSONArray result = new JSONArray();
		for (int i = 0; i < array.Count; i++)
		{
			result.Add(EncodeBase64Utf8(array[i]));
		}
		return result;
	}

	public static int RandomIntRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Copies each pair with the value's ToString; a null value throws NullReferenceException and
	/// the partly built result is discarded.
	/// </summary>
	public static Dictionary<string, string> ConvertDictionaryToStrings(Dictionary<string, object> source)
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> pair in source)
		{
			result.Add(pair.Key, pair.Value.ToString());
		}
		return result;
	}

	public static bool IsDigitChar(char c)
	{
		if (c >= '0' && c <= '9')
		{
			return true;
		}
		return false;
	}

	public static List<int> JsonToIntListSkipFirstLog(JSONArray array)
	{
		List<int> result = new List<int>();
		for (int i = 1; i < array.Count; i++)
		{
			try
			{
				result.Add(Convert.ToInt32((string)array[i]));
			}
			catch (System.Exception exception)
			{
				LogExceptionWithPrefix(exception);
			}
		}
		return result;
	}

	public static int ReturnOne()
	{
		return 1;
	}

	/// <summary>
	/// Counts only the space character as blank. Null and empty give true, while tabs or newlines
	/// give false.
	/// </summary>
	public static bool IsBlankOrWhitespace(string input)
	{
		if (input == null)
		{
			return true;
		}
		foreach (char c in input)
		{
			if (c != ' ')
			{
				return false;
			}
		}
		return true;
	}

	public static string FilterDigits(string input)
	{
		if (input == null || input.Length == 0)
		{
			return "";
		}
		StringBuilder builder = new StringBuilder();
		foreach (char c in input)
		{
			if (c >= '0' && c <= '9')
			{
				builder.Append(c);
			}
		}
		return builder.ToString();
	}

	public static byte[] GenerateRandomBytesAlt(int length)
	{
		byte[] bytes = new byte[length];
		random.NextBytes(bytes);
		return bytes;
	}

	/// <summary>
	/// Requires at least 12 characters and at least 6 different characters, both counted as UTF-16
	/// code units. For example, "aaaaaabbbbbb" has 2 distinct characters and returns false.
	/// </summary>
	public static bool HasSixDistinctChars(string input)
	{
		if (input == null || input.Length < 12)
		{
			return false;
		}
		// Distinct characters seen so far are collected in a string and searched linearly for each
		// input character.
		string distinct = "";
		foreach (char c in input)
		{
			bool seen = false;
			foreach (char existing in distinct)
			{
				if (c == existing)
				{
					seen = true;
					break;
				}
			}
			if (!seen)
			{
				distinct += c.ToString();
			}
		}
		return distinct.Length >= 6;
	}

	public static void OpenVkontakteLinkAlt()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}

	/// <summary>
	/// Same result as FilterDigits, but null text throws instead of returning "".
	/// </summary>
	public static string KeepDigitChars(string text)
	{
		string result = "";
		for (int i = 0; i < text.Length; i++)
		{
			if (IsDigitChar(text[i]))
			{
				result += text[i].ToString();
			}
		}
		return result;
	}

	public static string GenerateRandomIdAlt2()
	{
		return GenerateRandomId();
	}

	public static float RandomFloatRangeAlt(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	public static bool ContainsNonAscii(string text)
	{
		if (text == null)
		{
			return false;
		}
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] > 128)
			{
				return true;
			}
		}
		return false;
	}

	public static string ReturnTextRaw(string text)
	{
		return text;
	}

	public static void LogDebugLineIfEnabled(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}

	/// <summary>
	/// Strips up to two line feeds from the end, then up to two from the start. Each strip happens
	/// only while the string is longer than 2 characters. For example, "\n\nab\n" becomes "ab",
	/// while "\n\n" is left as it is. A null or empty result is replaced by the text
	/// "string_not_found".
	/// </summary>
	public static string TrimNewlineEnds(string text)
	{
		string result = text;
		try
		{
			if (result != null && result.Length > 2 && result[result.Length - 1] == '\n')
			{
				result = result.Substring(0, result.Length - 1);
			}
			if (result != null && result.Length > 2 && result[result.Length - 1] == '\n')
			{
				result = result.Substring(0, result.Length - 1);
			}
			if (result != null && result.Length > 2 && result[0] == '\n')
			{
				result = result.Substring(1, result.Length - 1);
			}
			if (result != null && result.Length > 2 && result[0] == '\n')
			{
				result = result.Substring(1, result.Length - 1);
			}
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
		}

		if (result == null || result.Length == 0)
		{
			return "string_not_found";
		}

		return result;
	}

	public static string ReturnTextVerbatim(string text)
	{
		return text;
	}

	/// <summary>
	/// Same as TruncateWithSuffix without the surrogate check, so a cut can split a surrogate pair.
	/// </summary>
	public static string TruncateAtIndex(string text, int maxLength, string suffix)
	{
		if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
		{
			return text;
		}
		return text.Substring(0, maxLength).TrimEnd() + suffix;
	}

	public static byte[] GenerateRandomBytesSecond(int length)
	{
		byte[] bytes = new byte[length];
		random.NextBytes(bytes);
		return bytes;
	}

	public static void LogExceptionWithPrefix(System.Exception exception)
	{
		LogDebugLineIfEnabled("OnStoryChoiceClick" + exception.ToString());
	}

	public static void OpenVkontakteLinkThird()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.vkontakteLink);
	}

	/// <summary>
	/// Encodes the text's UTF-8 bytes as Base64 and returns empty text unchanged. A null text
	/// throws on Length, is logged, and null is returned.
	/// </summary>
	public static string EncodeBase64Utf8(string text)
	{
		try
		{
			if (text.Length == 0)
			{
				return text;
			}
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
			return text;
		}
	}

	/// <summary>
	/// Copies up to count entries starting at start. The count check follows each Add, so a count
	/// of 0 or less still copies one entry when start is in range. For example, start 2 and count 3
	/// copy entries 2, 3 and 4.
	/// </summary>
	public static JSONArray JsonSliceRange(JSONArray array, int start, int count)
	{
		JSONArray result = new JSONArray();
		if (start < array.Count)
		{
			int taken = 0;
			for (int i = start; i < array.Count; i++)
			{
				result.Add(array[i]);
				taken++;
				if (taken >= count)
				{
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces only the first match, compared with the current culture. When search is empty,
	/// IndexOf returns 0 and replacement is placed in front of the text.
	/// </summary>
	public static string ReplaceFirstIfFound(string text, string search, string replacement)
	{
		int index = text.IndexOf(search);
		if (index < 0)
		{
			return text;
		}
		return text.Substring(0, index) + replacement + text.Substring(index + search.Length);
	}

	public static void LogDebugIfActive(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}

	/// <summary>
	/// Same BitArray round-trip as ClearBit, also with no index check.
	/// </summary>
	public static void ClearBitSimple(ref int value, int bitIndex)
	{
		var bits = new System.Collections.BitArray(System.BitConverter.GetBytes(value));
		bits.Set(bitIndex, false);
		var array = new int[1];
		bits.CopyTo(array, 0);
		value = array[0];
	}

	/// <summary>
	/// Four random bytes encode to 8 Base64 characters, the last two being "==" padding.
	/// </summary>
	public static string GenerateRandomBase64()
	{
		return Convert.ToBase64String(GenerateRandomBytes(4));
	}

	public static void LogDebugIfEnabledFlag(string text)
	{
		if (DebugLogEnabled)
		{
			WriteDebugLog(text);
		}
	}

	public static int ReturnOneSecond()
	{
		return 1;
	}

	public static string GenerateRandomIdTail()
	{
		return GenerateRandomIdClean();
	}

	public static List<string> GenerateRandomBase64List(int count)
	{
		List<string> result = new List<string>();
		for (int i = 0; i < count; i++)
		{
			result.Add(GenerateRandomBase64());
		}
		return result;
	}

	/// <summary>
	/// Formats hundredths of a second as HH:MM:SS:CC with every field at least two digits. For
	/// example, 6125 gives 0 hours, 1 minute, 1 second and 25 hundredths, so "00:01:01:25".
	/// </summary>
	public static string FormatTimeCentiseconds(int centiseconds)
	{
		timeBuilder.Length = 0;
		if (centiseconds < 0) centiseconds = 0;

		// 360000 hundredths make an hour and 6000 make a minute; each division is followed by a
		// modulo, so the later fields only see the remainder.
		int hours = centiseconds / 360000;
		centiseconds %= 360000;
		int minutes = centiseconds / 6000;
		centiseconds %= 6000;
		int seconds = centiseconds / 100;
		int fraction = centiseconds % 100;

		if (hours < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(hours);
		}
		else
			timeBuilder.Append(hours);

		timeBuilder.Append(":");
		if (minutes < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(minutes);
		}
		else
			timeBuilder.Append(minutes);

		timeBuilder.Append(":");
		if (seconds < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(seconds);
		}
		else
			timeBuilder.Append(seconds);

		timeBuilder.Append(":");
		if (fraction < 10)
		{
			timeBuilder.Append("0");
			timeBuilder.Append(fraction);
		}
		else
			timeBuilder.Append(fraction);

		return timeBuilder.ToString();
	}

	public static void OpenFacebookLinkSecond()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	/// <summary>
	/// Builds a new array with first at index 0, followed by the source entries in order; the
	/// source array itself is not modified.
	/// </summary>
	public static JSONArray PrependStringToJson(JSONArray source, string first)
	{
		JSONArray result = new JSONArray();
		result.Add(first);
		for (int i = 0; i < source.Count; i++)
		{
			result.Add(source[i]);
		}
		return result;
	}

	public static void OpenFacebookLinkThird()
	{
		Application.OpenURL(AssetsManager.Instance2.lobbyDataAsset.facebookLink);
	}

	/// <summary>
	/// Returns whole days only, truncated. For example, 200000 seconds gives "2". Negative input
	/// gives "0".
	/// </summary>
	public static string FormatDaysOnly(int seconds)
	{
		timeBuilder.Length = 0;
		if (seconds < 0) seconds = 0;

		int days = seconds / 86400;
		timeBuilder.Append(days);
		return timeBuilder.ToString();
	}

	// Further names callers use for the helpers above.
	public static void LogWarning2(string text)
	{
		LogDebugIfOn(text);
	}

	public static void LogDebug(string text)
	{
		LogDebugIfEnabled(text);
	}

	/// <summary>
	/// Forwards to ScaleSpriteBlurredAlt with the same arguments, including the ref colour.
	/// </summary>
	public static Sprite ScaleSpriteBlurred(Sprite sprite, int radius, int targetSize, ref Color averageColor)
	{
		return ScaleSpriteBlurredAlt(sprite, radius, targetSize, ref averageColor);
	}

	/// <summary>
	/// Like JsonArrayContainsInt, but the entry at index 0 is not looked at.
	/// </summary>
	public static bool JsonArrayContainsFromOne(JSONArray array, int value)
	{
		// A null array or a failing AsInt read is logged through LogException3 and ends the search
		// with false.
		try
		{
			for (int i = 1; i < array.Count; i++)
			{
				if (array[i].AsInt == value)
				{
					return true;
				}
			}
		}
		catch (System.Exception exception)
		{
			LogException3(exception);
		}
		return false;
	}

	public static string FilterLogText(string input)
	{
		return FilterDigits(input);
	}

	/// <summary>
	/// FormatCodeString and FormatRewardPath both produce HH:MM:SS through FormatDurationHms, and
	/// they share its timeBuilder.
	/// </summary>
	public static string FormatCodeString(int seconds)
	{
		return FormatDurationHms(seconds);
	}

	public static string FormatRewardPath(int seconds)
	{
		return FormatDurationHms(seconds);
	}

	/// <summary>
	/// Passes through to FormatDurationHoursMinutes, so seconds are dropped and hours are not
	/// padded.
	/// </summary>
	public static string FormatMinutesSimple(int seconds)
	{
		return FormatDurationHoursMinutes(seconds);
	}

	public static String FormatDurationComplex(int seconds, bool showDays, bool showSeconds)
	{
		return FormatDurationWithDays(seconds, showDays, showSeconds);
	}

	public static string GenerateRandomSrcString(int length)
	{
		return GenerateRandomAlphanumeric(length);
	}

	/// <summary>
	/// Negation of IsPointerOverObject, so having no raycast hits at all gives true.
	/// </summary>
	public static bool IsPointerNotOverObject(GameObject target)
	{
		return !IsPointerOverObject(target);
	}
}
