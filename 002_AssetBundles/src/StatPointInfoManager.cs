/*
 * Writes an integer point total into a single TextMeshPro label. Every public method, whatever
 * attribute it is named after, turns points into its decimal string and passes it to text.SetText,
 * so all of them share and overwrite the same label and the last call wins. The PlayerStat
 * argument plays no part in the result. The methods differ only in the boolean handed to SetText
 * as its second argument, which is true for some and false for others. Initialize performs the
 * same operation with true and sets no other state.
 */
using TMPro;
using UnityEngine;
public class StatPointInfoManager : MonoBehaviour
{
	/// <summary>
	/// Label that every method writes to. Assign it in the Inspector before any call, because a
	/// null reference here makes each method throw NullReferenceException. One component drives one
	/// label, so showing several attributes at once needs one component per label.
	/// </summary>
	public TextMeshProUGUI text;
	/// <summary>
	/// points.ToString() adds no digit grouping, clamping or prefix. For example, 12 shows "12",
	/// 12345 shows "12345" and -3 shows "-3", so zero or negative totals appear exactly as given.
	/// </summary>
	public void DisplayStrengthPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayAgilityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayIntellectPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayVitalityPoints(PlayerStat stat, int points)
	{
		// Produces the same string as the false variants, so 7 still shows "7". Passing true as
		// the second SetText argument is the only way this call differs from
		// DisplayStrengthPoints.
		text.SetText(points.ToString(), true);
	}
	public void DisplayLuckPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayStaminaPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayWisdomPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayDexterityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayCharismaPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayEndurancePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayFocusPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplaySpeedPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayArmorPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayPowerPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplaySpiritPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayCouragePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayFortunePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayGracePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayValorPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayResolvePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayHastePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayMasteryPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayInsightPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayVigorPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayMightPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayPrecisionPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayTenacityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayStealthPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayClarityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayPatiencePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayReflexPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayBalancePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayHarmonyPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayProwessPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplaySerenityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayZealPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayNimblenessPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayGuilePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayFervorPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayRigorPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplayPoisePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayTempoPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayAcuityPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplaySturdinessPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayVervePoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	/// <summary>
	/// Despite its name, this does exactly what the true-flag Display methods do: it writes points
	/// into text and reads or stores nothing else. Calling it before or after any other method is
	/// therefore equally valid.
	/// </summary>
	public void Initialize(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), true);
	}
	public void DisplaySavvyPoints(PlayerStat stat, int points)
	{
		text.SetText(points.ToString(), false);
	}
	public void DisplayArdorPoints(PlayerStat stat, int points)
	{
		// Like every method here, this replaces whatever attribute value the label showed before,
		// since all of them target the same text field.
		text.SetText(points.ToString(), false);
	}
}
