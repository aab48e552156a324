/*
 * Fills one system-notice row of a story chat from a saved record. Every bind method runs the
 * record's Primary string through StoryVariables resolvers into the TextMesh Pro body. It then
 * looks up a story item by the record's Tertiary value and, when one is found, puts that item's
 * sprite on the icon and resizes the icon to fit. The bind methods differ only in which resolvers
 * they call and which SetText overload they use, so a caller picks one and calls it once per shown
 * message after both serialized fields are set. OnDestroy drops the icon's sprite reference when
 * the row goes away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoryChatSystemMessageManager : MonoBehaviour
{
	/// <summary>
	/// Text target for the resolved notice. Every bind method writes to it first, so it must be
	/// assigned before any bind call or that call throws before the icon is touched.
	/// </summary>
	public TextMeshProUGUI body;

	/// <summary>
	/// Holds the looked-up item's sprite, and its size follows the last sprite set. OnDestroy
	/// dereferences it too, so it must stay assigned for the component's whole life.
	/// </summary>
	public Image icon;

	/// <summary>
	/// The record must be non-null, because Primary is read at once. The shown text is the
	/// ResolveNestedVariableTokens result: SetText replaces the ResolveColumnPlaceholders string
	/// assigned to text just before it.
	/// </summary>
	public void BindMessage01(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		// The icon is chosen from Tertiary, independently of the text just resolved from Primary.
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		// The cast selects Unity's equality, so a destroyed asset counts as missing as well as a
		// null one. When nothing is found, the icon keeps whatever sprite and size it had before
		// this call.
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			// SetNativeSize must come after this assignment, because it sizes the rect from the
			// current sprite. For example, a 64×32 pixel sprite whose pixels-per-unit matches the
			// canvas reference gives a 64×32 rect.
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveSketchPlaceholders of Primary through the one-argument SetText, which replaces
	/// the ResolvePercentVariables string written first.
	/// </summary>
	public void BindMessage02(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Ends with ResolvePercentVariables as the displayed text, after a ResolveQuotedPlaceholders
	/// assignment that SetText replaces.
	/// </summary>
	public void BindMessage03(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// The displayed text comes from ResolveLocalizedTokens; the ResolveSketchPlaceholders value
	/// only sits in text until SetText runs.
	/// </summary>
	public void BindMessage04(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveQuotedPlaceholders. Passing false fills SetText's second parameter, which the
	/// one-argument calls leave at its default.
	/// </summary>
	public void BindMessage05(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Follows the same path as the numbered binders, with ResolvePercentVariables for both writes,
	/// so Primary is resolved twice and both writes yield the same string for the same input.
	/// </summary>
	public void Initialize(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Uses the same resolvers as BindMessage04 but the two-argument SetText with false, so these
	/// two differ only in that flag.
	/// </summary>
	public void BindMessage06(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Both writes use ResolveStorySavePlaceholders, so the displayed text equals what the first
	/// assignment held, provided the resolver returns the same result for the same input.
	/// </summary>
	public void BindMessage07(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Runs when Unity destroys this component. It releases only the icon's sprite reference and
	/// leaves the body untouched. A missing icon would throw here as well.
	/// </summary>
	private void OnDestroy()
	{
		icon.sprite = null;
	}

	/// <summary>
	/// Shows ResolveDownloadPlaceholders of Primary; the ResolveNestedVariableTokens result
	/// assigned before it is replaced.
	/// </summary>
	public void BindMessage08(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		// The lookup runs only after the body is set, so a failure in either resolver stops the
		// call before the icon changes.
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveLocalizedTokens output, replacing the ResolveColumnPlaceholders string set
	/// first.
	/// </summary>
	public void BindMessage09(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveQuotedPlaceholders through SetText with false, after a
	/// ResolveNestedVariableTokens assignment.
	/// </summary>
	public void BindMessage10(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Applies ResolveColumnPlaceholders to both writes, the second using the false overload.
	/// </summary>
	public void BindMessage11(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// The displayed text is ResolveSketchPlaceholders output; ResolveDownloadPlaceholders only
	/// fills text briefly before it.
	/// </summary>
	public void BindMessage12(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveStorySavePlaceholders via the false overload, replacing the
	/// ResolveColumnPlaceholders value.
	/// </summary>
	public void BindMessage13(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveDownloadPlaceholders via the false overload, after ResolvePercentVariables.
	/// BindMessage35 uses the same pair and flag.
	/// </summary>
	public void BindMessage14(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveLocalizedTokens with false, replacing ResolveDownloadPlaceholders output.
	/// </summary>
	public void BindMessage15(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveSketchPlaceholders with the one-argument SetText, after a
	/// ResolveStorySavePlaceholders assignment.
	/// </summary>
	public void BindMessage16(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Uses the same resolver pair and overload as BindMessage02, so both display identical text
	/// and icons for the same record.
	/// </summary>
	public void BindMessage17(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveQuotedPlaceholders with false, replacing the ResolveDownloadPlaceholders
	/// string.
	/// </summary>
	public void BindMessage18(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveSketchPlaceholders with false, after ResolveQuotedPlaceholders.
	/// </summary>
	public void BindMessage19(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Ends on ResolveNestedVariableTokens through the default overload, replacing the
	/// ResolveQuotedPlaceholders assignment.
	/// </summary>
	public void BindMessage20(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Runs ResolveNestedVariableTokens for both writes, the second with false.
	/// </summary>
	public void BindMessage21(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveLocalizedTokens with false, after ResolveStorySavePlaceholders.
	/// </summary>
	public void BindMessage22(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Uses ResolveQuotedPlaceholders for both writes with the default SetText overload.
	/// </summary>
	public void BindMessage23(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolvePercentVariables with false, replacing ResolveSketchPlaceholders output.
	/// </summary>
	public void BindMessage24(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveNestedVariableTokens, replacing ResolveLocalizedTokens. BindMessage28 matches
	/// this pair and overload.
	/// </summary>
	public void BindMessage25(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveDownloadPlaceholders through the default overload, after
	/// ResolveSketchPlaceholders.
	/// </summary>
	public void BindMessage26(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		// A story item found for a record whose text failed to resolve is never applied, because
		// the resolvers run before this lookup.
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveQuotedPlaceholders with false, after ResolvePercentVariables.
	/// </summary>
	public void BindMessage27(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Same resolvers and overload as BindMessage25, so the two are interchangeable for display.
	/// </summary>
	public void BindMessage28(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Runs ResolveLocalizedTokens twice with the default overload, so both writes hold the same
	/// string for a given Primary.
	/// </summary>
	public void BindMessage29(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveQuotedPlaceholders with false, replacing ResolveStorySavePlaceholders
	/// output.
	/// </summary>
	public void BindMessage30(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveColumnPlaceholders via the default overload, after ResolveLocalizedTokens.
	/// BindMessage32 is identical.
	/// </summary>
	public void BindMessage31(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Repeats BindMessage31's resolvers and overload exactly.
	/// </summary>
	public void BindMessage32(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveNestedVariableTokens with false, after ResolveSketchPlaceholders.
	/// </summary>
	public void BindMessage33(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Uses ResolveColumnPlaceholders for both writes with the default overload. It differs from
	/// BindMessage11 only by leaving out the false flag.
	/// </summary>
	public void BindMessage34(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Matches BindMessage14: ResolveDownloadPlaceholders is shown with false after
	/// ResolvePercentVariables.
	/// </summary>
	public void BindMessage35(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveColumnPlaceholders with false, replacing ResolveNestedVariableTokens output.
	/// </summary>
	public void BindMessage36(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Displays ResolveColumnPlaceholders with false, after ResolveLocalizedTokens. It differs from
	/// BindMessage31 only in that flag.
	/// </summary>
	public void BindMessage37(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Runs ResolveLocalizedTokens twice, the second write with false. It differs from
	/// BindMessage29 only by that argument.
	/// </summary>
	public void BindMessage38(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary), false);
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}

	/// <summary>
	/// Shows ResolveNestedVariableTokens through the default overload, replacing the
	/// ResolveStorySavePlaceholders string. The icon follows the same found-or-unchanged rule as
	/// every other binder.
	/// </summary>
	public void BindMessage39(SaveRecord record, ChatMetaStep message)
	{
		((TMP_Text)body).text = StoryVariables.ResolvePercentVariables(record.Primary);
		((TMP_Text)body).SetText(StoryVariables.ResolvePercentVariables(record.Primary));
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(record.Tertiary);
		if (null != (UnityEngine.Object)assetStoryItem)
		{
			icon.sprite = assetStoryItem.sprite;
			((Graphic)icon).SetNativeSize();
		}
	}
}
