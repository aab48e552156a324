/*
 * Fills a choice button: its text comes from the row's selected language with percent variables
 * resolved, it shows the stat cost, it can widen the button, and it shows one hint icon picked by
 * the row's active index. ExtendRightSide reads the cost that Initialize stores, so call
 * Initialize first.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceStatManager : MonoBehaviour
{
	public TextMeshProUGUI choiceText;

	public TextMeshProUGUI statCostText;

	public List<Image> hints;

	public int choiceTextRightExtraExtensionPerChar;

	/// <summary>
	/// Before Initialize runs, this value of 150 makes ExtendRightSide do nothing.
	/// </summary>
	private int statCost = 150;

	private void Start()
	{
	}

	public void Initialize(StoryRowReader row, int stat, int index, int extendRigthSideAmountIfTrueSize = -1)
	{
		this.statCost = stat;
		string text = row.ReadSelectedLanguageRow();
		text = StoryVariables.ResolvePercentVariables(text);
		this.choiceText.SetText(text, true);
		this.statCostText.SetText(stat.ToString(), true);
		// The default of -1, or 0, skips the widening.
		if (extendRigthSideAmountIfTrueSize > 0)
		{
			LayoutHelper.ExtendRightSideIfTrueSize(base.gameObject.GetComponent<RectTransform>(), extendRigthSideAmountIfTrueSize);
		}
		try
		{
			if (this.hints != null && this.hints.Count > 0)
			{
				for (int i = 0; i < this.hints.Count; i++)
				{
					this.hints[i].gameObject.SetActive(false);
				}
				// An index outside the list leaves every hint hidden.
				if (row.ActiveIndex >= 0 && row.ActiveIndex < this.hints.Count)
				{
					this.hints[row.ActiveIndex].gameObject.SetActive(true);
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	public void ExtendRightSide()
	{
		try
		{
			if (this.choiceTextRightExtraExtensionPerChar > 0)
			{
				RectTransform component = this.choiceText.GetComponent<RectTransform>();
				// Fewer cost digits get more width: a cost of 5 widens by twice the per-character
				// amount, 42 widens by it once, and 100 or more not at all.
				if (this.statCost < 10)
				{
					LayoutHelper.ExtendRightSide(component, this.choiceTextRightExtraExtensionPerChar * 2);
				}
				else if (this.statCost < 100)
				{
					LayoutHelper.ExtendRightSide(component, this.choiceTextRightExtraExtensionPerChar);
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
}
