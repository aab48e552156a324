/*
 * Holds fixed mode numbers, text ids, short string keys and counts as constants. It turns text ids
 * into localized strings through LocalizationManager2. GetDaysText builds a message with a day
 * count, and IsSessionReady reports a GameBalance flag.
 */
using System;

public static class Localization
{
	public const int ModeFive = 5;

	public const int ModeFour = 4;

	public const int ModeZero = 0;

	public const int ModeOne = 1;

	public const int ModeTwo = 2;

	public const int ModeThree = 3;

	public const int ModeFourAlt = 4;

	public const int ModeFiveAlt = 5;

	public const int ModeNine = 9;

	public const int ModeNone = -1;

	public const int Code1366 = 1366;

	public const int Code1367 = 1367;

	public const int Code1368 = 1368;

	public const int Code1373 = 1373;

	public const int Code1374 = 1374;

	public const int Code1375 = 1375;

	public const int Code1376 = 1376;

	public const int Code1377 = 1377;

	public const int Code1378 = 1378;

	public const int Code1379 = 1379;

	public const int Code1380 = 1380;

	public const int Code1381 = 1381;

	public const int Code1382 = 1382;

	public const int Code1383 = 1383;

	public const string ExcFe = "excfe";

	public const string ExcD = "excd";

	public const string ExcGp = "excgp";

	public const string ExcTk = "exctk";

	public const string ExcPt = "excpt";

	public const string ExcVf = "excvf";

	public const string ExcVt = "excvt";

	public const string ExcSt = "excst";

	public const string ExcGk = "excgk";

	public const int Count14 = 14;

	public const int Count6 = 6;

	public const int Count7 = 7;

	public const int Count8 = 8;

	public const int StepZero = 0;

	public const int StepOne = 1;

	public const int StepTwo = 2;

	public const int Code1385 = 1385;

	public const int Code1386 = 1386;

	public const int Code1387 = 1387;

	public const int Code1388 = 1388;

	public const int Code1389 = 1389;

	public const int Code1390 = 1390;

	public const int Code1391 = 1391;

	public const int Code1392 = 1392;

	public const int Code1393 = 1393;

	public const int Code1394 = 1394;

	public const int Code1395 = 1395;

	public const int Code1396 = 1396;

	public const int Code1397 = 1397;

	public const int Code1398 = 1398;

	public const int Code1407 = 1407;

	public const int Code750 = 750;

	public const int Code1203 = 1203;

	/// <summary>
	/// Holds -1, 0 or 1 for each step, and index 2 is the only zero.
	/// </summary>
	public static readonly int[] StepOffsets = new int[]
	{
		-1,
		-1,
		0,
		1,
		1
	};

	/// <summary>
	/// Reads the text whose id is Code1368 plus offset, so -1 reads 1367 and 1 reads 1369.
	/// </summary>
	public static string GetStringByOffset(int offset)
	{
		return LocalizationManager2.Instance.GetLocalizedTextById(Localization.Code1368 + offset);
	}

	/// <summary>
	/// Formats the raw text for textId with the day count when that text is not empty. If
	/// formatting is skipped or returns null, the plain localized text is used instead. Any {days}
	/// placeholder left is then replaced with the number, so days 3 turns "in {days}" into "in 3".
	/// </summary>
	public static string GetDaysText(int textId, int days)
	{
		string text = null;
		string text2 = LocalizationManager2.Instance.ReadTextById(textId);
		if (text2.Length > 0)
		{
			text = LocalizationHelper.GetLocalizedString(text2, days);
		}
		if (text == null)
		{
			text = LocalizationManager2.Instance.GetLocalizedTextById(textId);
		}
		return text.Replace("{days}", days.ToString());
	}

	/// <summary>
	/// True only when a GameBalance instance exists and its excgk value is exactly 1. A missing
	/// instance gives false, not an error.
	/// </summary>
	public static bool IsSessionReady()
	{
		return GameBalance.Instance != null && GameBalance.Instance.GetExcgk() == 1;
	}
}
