/*
 * Parses one choice definition string into speaker kind, per-language titles, asset, hints,
 * options, cost labels, stat effects and flags, all inside the constructor, using
 * LocalizationTextParser to pull each parenthesised token. Prices are resolved at construction: a
 * "$$$" label becomes a bulk price summed from the other unpurchased priced options, with a
 * divided discount, while an ordinary label takes its balance value plus a quality value. Options,
 * CostLabels, CostTotals, StatTypes and StatValues are parallel by index, and RemovePlusEntries
 * keeps them aligned by removing the same index from each. The remaining members are read-only
 * queries: title getters that pick a language and run text passes, subscription predicates over
 * the private requireSubscription flags, and count checks against an expected option count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cutscene step that never blocks, because IsBlocking returns false, and finishes once State
/// reaches done.
/// </summary>
public class StoryChoiceMeta : CutsceneStep
{
	/// <summary>
	/// Two-value progress marker; Advance moves it forward, and only a State equal to done stops
	/// further advancing.
	/// </summary>
	public enum ChoiceState
	{
		start = 0,
		done = 1,
	}

	public enum SpeakerKind
	{
		player = 0,
		npc = 1,
		item = 2,
		none = 3
	}

	public string RawDefinition = "";

	/// <summary>
	/// Defaults to npc, which is also the value ParseSpeakerKindFromName returns for unrecognised
	/// text.
	/// </summary>
	public SpeakerKind Kind2 = SpeakerKind.npc;

	/// <summary>
	/// One entry per language. The title getters index it by casting a LanguageManager language
	/// value to int, so they throw if that value is at or beyond the array length.
	/// </summary>
	public string[] Titles;

	public string AssetName = "";

	/// <summary>
	/// Resolved price per cost label, at the same index as CostLabels. It holds 0 for a label whose
	/// balance value is 0, the bulk sum (at least 1) for "$$$", and otherwise the balance value
	/// plus the quality value.
	/// </summary>
	public List<int> CostTotals = new List<int>();

	public List<string> CostLabels = new List<string>();

	public List<PlayerStat> StatTypes = new List<PlayerStat>();

	public List<string> Flags = new List<string>();

	public List<int> StatValues = new List<int>();

	public List<ContentNode> Options = new List<ContentNode>();

	/// <summary>
	/// Stays -1 unless an ignoredevent( token is present. It is passed to every purchase check and
	/// copied into every option's Index.
	/// </summary>
	public int IgnoredEventId = -1;

	public List<string> Hints = new List<string>();

	/// <summary>
	/// Stays empty unless chmtln( is present, and RemovePlusEntries does nothing while it is empty.
	/// </summary>
	public string ChoicePrefix = "";

	public bool BypassSubscription;

	public ChoiceState State;

	/// <summary>
	/// Per-option 0/1 flags read from requiresubscription(, by option index. When the token is
	/// absent the list is empty, and every predicate below returns its out-of-range fallback.
	/// </summary>
	private List<int> requireSubscription = new List<int>();

	public StoryChoiceMeta(string definition)
	{
		Type = CommandType.choiceMetaOneToMany;
		RawDefinition = definition;
		Kind2 = ParseSpeakerKindFromName(LocalizationTextParser.ExtractValueAfter(definition, "type(", ')', true));
		Titles = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(definition, "title(", ')', false), false);
		// The asset is read only when its token exists; otherwise AssetName keeps its empty
		// default.
		if (definition.Contains("asset("))
		{
			AssetName = LocalizationTextParser.ExtractValueAfter(definition, "asset(", ')', true);
		}
		Hints = LocalizationTextParser.SplitList(definition, "hints(", ')', true);
		if (definition.Contains("ignoredevent"))
		{
			IgnoredEventId = LocalizationTextParser.ParseFirstInt(definition, "ignoredevent(", ')', true);
		}
		// Each id( entry becomes one ContentNode, and the order here fixes the index shared by
		// every parallel list.
		List<string> ids = LocalizationTextParser.SplitList(definition, "id(", ')', true);
		ContentNode bulkNode = null;
		for (int i = 0; i < ids.Count; i++)
		{
			ContentNode node = new ContentNode();
			node.ParseEntry(ids[i]);
			Options.Add(node);
			// If several options are bulk tier, only the last one is kept as bulkNode.
			if (node.AssignTier() == ProductTier.bulk)
			{
				bulkNode = node;
			}
		}
		// Every premium-tier option is attached as a child of the bulk option, so the bulk node
		// holds the options it bundles.
		if (bulkNode != null)
		{
			for (int j = 0; j < Options.Count; j++)
			{
				if (Options[j].AssignTier() == ProductTier.premium)
				{
					bulkNode.Children.Add(Options[j]);
				}
			}
		}
		CostLabels = LocalizationTextParser.SplitList(definition, "cost(", ')', true);
		if (definition.Contains("requiresubscription("))
		{
			// A count mismatch is only logged. Parsing continues, and any index past the end falls
			// back in the predicates.
			requireSubscription = LocalizationTextParser.ParseIntListSafe(definition, "requiresubscription(", ')', true);
			if (requireSubscription.Count > 0 && requireSubscription.Count != CostLabels.Count)
			{
				GameUtils.LogDebugIfOn("StoryStepChoiceMetaOneToMany - data is not consistent, requireSubscription != costList.");
			}
		}
		// Looked up once and reused for every bulk label; a non-null result is treated as an
		// active game pass.
		PassProductInfo gamePassInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		for (int k = 0; k < CostLabels.Count; k++)
		{
			// "$$$" marks the bulk label, whose price is built from all the other labels.
			if (CostLabels[k].Equals("$$$"))
			{
				int availableCount = 0;
				for (int l = 0; l < CostLabels.Count; l++)
				{
					// An option counts as still buyable when its label is not "$$$", its balance
					// value is nonzero and SceneStoryManager reports it unpurchased. Options is
					// indexed by the cost index, so CostLabels must not be longer than Options.
					if (!CostLabels[l].Equals("$$$") && GameBalance.Instance.GetKeyWithSuffixC(CostLabels[l]) != 0 && !SceneStoryManager.PremiumChoicePurchased(Options[l].ExtractLabel(), BypassSubscription, IgnoredEventId))
					{
						bool coveredByPass = false;
						// An option flagged 1 in requireSubscription is left out of the count
						// while a game pass is active.
						if (l < requireSubscription.Count && requireSubscription[l] == 1 && gamePassInfo != null)
						{
							coveredByPass = true;
						}
						if (!coveredByPass)
						{
							availableCount++;
						}
					}
				}
				// With at most one buyable option left, the bulk option is enabled, and the
				// discount check below then charges it the full price.
				if (availableCount <= 1)
				{
					Options[k].IsEnabled = true;
				}
				int total = 0;
				// Unlike the count above, this sum still includes options covered by the game
				// pass. It also rewrites Priority and SortOrder on each summed option every time a
				// "$$$" label is processed.
				for (int m = 0; m < CostLabels.Count; m++)
				{
					if (!CostLabels[m].Equals("$$$") && GameBalance.Instance.GetKeyWithSuffixC(CostLabels[m]) != 0 && !SceneStoryManager.PremiumChoicePurchased(Options[m].ExtractLabel(), BypassSubscription, IgnoredEventId))
					{
						int cost = GameBalance.Instance.GetKeyWithSuffixC(CostLabels[m]);
						if (GameBalance.Instance.GetBulkd() > 0 && !Options[k].IsEnabled)
						{
							// Integer division makes the discount. With GetBulkd returning 4 and
							// quality 0, costs 100 and 60 become 75 and 45, giving a bulk total of
							// 120 and Priority values of 75 and 45.
							cost -= cost / GameBalance.Instance.GetBulkd();
						}
						total += cost + LocalizationTextParser.GetQualityValue(CostLabels[m]);
						Options[m].Priority = cost + LocalizationTextParser.GetQualityValue(CostLabels[m]);
						if (m < requireSubscription.Count)
						{
							Options[m].SortOrder = requireSubscription[m];
						}
					}
				}
				// Forces the bulk total to at least 1, so it never matches the 0 recorded for
				// unpriced labels.
				if (total == 0)
				{
					total = 1;
				}
				CostTotals.Add(total);
			}
			else if (GameBalance.Instance.GetKeyWithSuffixC(CostLabels[k]) == 0)
			{
				CostTotals.Add(0);
			}
			else
			{
				CostTotals.Add(GameBalance.Instance.GetKeyWithSuffixC(CostLabels[k]) + LocalizationTextParser.GetQualityValue(CostLabels[k]));
			}
		}
		if (CostTotals.Count > 0 && CostTotals.Count != Options.Count)
		{
			GameUtils.LogDebugIfOn("StoryStepChoiceMetaOneToMany - premium choice is defined without a proper id.");
		}
		// The stat( and statType( lists are parsed independently, and a difference in their counts
		// is only logged.
		StatValues = LocalizationTextParser.ParseIntListSafe(definition, "stat(", ')', true);
		List<string> statTypeNames = LocalizationTextParser.SplitList(definition, "statType(", ')', true);
		for (int n = 0; n < statTypeNames.Count; n++)
		{
			StatTypes.Add(LocalizationTextParser.ParseStatType(statTypeNames[n]));
		}
		if (CostTotals.Count > 0 && CostTotals.Count != Options.Count)
		{
			GameUtils.LogDebugIfOn("StoryStepChoiceMetaOneToMany - data is not consistent, costList != idList.");
		}
		if (StatValues.Count > 0 && StatValues.Count != StatTypes.Count)
		{
			GameUtils.LogDebugIfOn("StoryStepChoiceMetaOneToMany - data is not consistent, statList != statTypeList.");
		}
		for (int optionIndex = 0; optionIndex < Options.Count; optionIndex++)
		{
			// Every option gets the same Index, which is -1 when no ignoredevent( token was
			// present.
			Options[optionIndex].Index = IgnoredEventId;
		}
		if (definition.Contains("chmtln"))
		{
			// Concat renders the enum by its name, so an npc speaker with chmtln(abc) gives the
			// prefix "npcabc".
			ChoicePrefix = string.Concat(Kind2, LocalizationTextParser.ExtractValueAfter(definition, "chmtln(", ')', true));
		}
		Flags = LocalizationTextParser.SplitList(definition, "flags(", ')', true);
	}

	public override string GetStateName()
	{
		return State.ToString();
	}

	public override bool IsAtTarget()
	{
		// Compares the numeric State with the inherited target2, so start matches 0 and done
		// matches 1.
		return (int)State == target2;
	}

	public override bool IsDone()
	{
		return State == ChoiceState.done;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// Adds steps to the enum value directly, so the result can land on a number that is
			// neither start nor done.
			State += steps;
		}
	}

	/// <summary>
	/// Matching is exact and case-sensitive; any other text, including "NPC", yields npc.
	/// </summary>
	public static SpeakerKind ParseSpeakerKindFromName(string value)
	{
		if (value.Equals("npc"))
		{
			return SpeakerKind.npc;
		}
		if (value.Equals("player"))
		{
			return SpeakerKind.player;
		}
		if (value.Equals("item"))
		{
			return SpeakerKind.item;
		}
		if (value.Equals("none"))
		{
			return SpeakerKind.none;
		}
		return SpeakerKind.npc;
	}

	/// <summary>
	/// Drops options named in the chat history. Each line containing ChoicePrefix followed by "+"
	/// must reduce to an integer option index once that marker is removed.
	/// </summary>
	public void RemovePlusEntries(List<string> chatLines)
	{
		try
		{
			if (ChoicePrefix != null && ChoicePrefix.Length > 0 && chatLines.Count > 0)
			{
				List<int> indices = new List<int>();
				for (int i = 0; i < chatLines.Count; i++)
				{
					if (chatLines[i].Contains(ChoicePrefix + "+"))
					{
						string entry = chatLines[i];
						entry = entry.Replace(ChoicePrefix + "+", "");
						// int.Parse throws on any leftover text. The catch then logs the
						// exception, and because all parsing finishes before any removal, no list
						// is changed in that case.
						indices.Add(int.Parse(entry));
					}
				}
				// Indices are applied in chat order against the already shortened lists, so [1, 2]
				// on four options removes the original second and fourth. Titles, Hints, Flags and
				// requireSubscription are not trimmed, so subscription flags keep their original
				// positions.
				while (indices.Count > 0)
				{
					int index = indices[0];
					// Negative indices are skipped. Each list is bounds-checked on its own because
					// the parallel lists may differ in length.
					if (index >= 0)
					{
						if (index < CostTotals.Count)
						{
							CostTotals.RemoveAt(index);
						}
						if (index < CostLabels.Count)
						{
							CostLabels.RemoveAt(index);
						}
						if (index < StatTypes.Count)
						{
							StatTypes.RemoveAt(index);
						}
						if (index < StatValues.Count)
						{
							StatValues.RemoveAt(index);
						}
						if (index < Options.Count)
						{
							Options.RemoveAt(index);
						}
					}
					indices.RemoveAt(0);
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Every title getter follows one pattern: take the Titles entry for a LanguageManager language
	/// value, extract a payload, then run two token-replacement passes. The getters differ only in
	/// the manager instance, language getter, extractor and passes they combine.
	/// </summary>
	public string GetLocalizedTitleFirst()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.Instance.GetCurrentLanguageThree()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceHtmlTokens(text);
	}

	public string GetLocalizedTitleFifth()
	{
		// Uses the hard-popup extractor and the log-token pass before the HTML pass.
		string text = LocalizationTextParser.ExtractHardPopupPayload(Titles[(int)LanguageManager.GetInstanceThree().GetSelectedLanguage()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceHtmlTokens(text);
	}

	public string GetLocalizedTitleSeventeenth()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceTextTokens(text);
	}

	public string GetLocalizedTitleTwentyThird()
	{
		string text = LocalizationTextParser.ExtractHardPopupPayload(Titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceCleanupTokens(text);
	}

	public string GetLocalizedTitleSixth()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceKeyTokens(text);
	}

	public string GetLocalizedTitleFourth()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageThree()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceKeyTokens(text);
	}

	public string GetLocalizedTitleTwentyFourth()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceCleanupTokens(text);
	}

	public string GetLocalizedTitleThirteenth()
	{
		string text = LocalizationTextParser.ExtractHardPopupPayload(Titles[(int)LanguageManager.Instance.GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceUiTokens(text);
	}

	public string GetLocalizedTitleSecond()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleEighth()
	{
		// Uses the pilcrow extractor, with profile and markup passes.
		string text = LocalizationTextParser.ExtractPilcrowPayload(Titles[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleSeventh()
	{
		string text = LocalizationTextParser.ExtractProfilePayload(Titles[(int)LanguageManager.Instance.GetSelectedLanguage()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceKeyTokens(text);
	}

	public string GetLocalizedTitleTwentySecond()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.Instance.GetCurrentLanguageFour()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceTextTokens(text);
	}

	/// <summary>
	/// Returns AssetName when it has at least one character, otherwise the literal "none"; the
	/// index argument does not affect the result.
	/// </summary>
	public string GetAssetOrNone(int index)
	{
		if (AssetName != null && AssetName.Length > 0)
		{
			return AssetName;
		}
		return "none";
	}

	/// <summary>
	/// Requires at least two characters, so a one-character AssetName yields an empty string.
	/// </summary>
	public string GetAssetOrEmpty(int index)
	{
		if (AssetName != null && AssetName.Length > 1)
		{
			return AssetName;
		}
		return "";
	}

	public string GetLocalizedTitleSixteenth()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFour()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceKeyTokens(text);
	}

	public string GetLocalizedTitleTwentieth()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()]);
		// In this group of getters, full-width punctuation normalisation takes the place of the
		// first token pass.
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceHtmlTokens(text);
	}

	public string GetLocalizedTitleTwentyFirst()
	{
		string text = LocalizationTextParser.ExtractErtPayload(Titles[(int)LanguageManager.GetInstanceFour().GetSelectedLanguage()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceTextTokens(text);
	}

	public string GetLocalizedTitleEighteenth()
	{
		string text = LocalizationTextParser.ExtractErtPayload(Titles[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.ReplaceLogTokens(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleFourteenth()
	{
		string text = LocalizationTextParser.ExtractProfilePayload(Titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageThree()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceUiTokens(text);
	}

	public string GetLocalizedTitleTwelfth()
	{
		string text = LocalizationTextParser.ExtractAttemptPayload(Titles[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageThree()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceTextTokens(text);
	}

	/// <summary>
	/// Follows the same over-one-character rule as GetAssetOrEmpty.
	/// </summary>
	public string GetAssetOrBlank(int index)
	{
		if (AssetName != null && AssetName.Length > 1)
		{
			return AssetName;
		}
		return "";
	}

	public string GetLocalizedTitleFifteenth()
	{
		string text = LocalizationTextParser.ExtractBracketPayload(Titles[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageTwo()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceCleanupTokens(text);
	}

	public string GetLocalizedTitleTenth()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.GetInstanceFour().GetCurrentLanguageOne()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceHtmlTokens(text);
	}

	public string GetLocalizedTitleNineteenth()
	{
		string text = LocalizationTextParser.ExtractEmptyParents(Titles[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageSix()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleNinth()
	{
		string text = LocalizationTextParser.ExtractErtPayload(Titles[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageThree()]);
		text = LocalizationTextParser.ReplaceProfileTokens(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleThird()
	{
		string text = LocalizationTextParser.ExtractPilcrowPayload(Titles[(int)LanguageManager.Instance.GetSelectedLanguage()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceMarkupTokens(text);
	}

	public string GetLocalizedTitleEleventh()
	{
		string text = LocalizationTextParser.ExtractBracketPayload(Titles[(int)LanguageManager.GetInstanceSeven().GetSelectedLanguage()]);
		text = LocalizationTextParser.NormalizeFullWidthPunctuation(text);
		return LocalizationTextParser.ReplaceUiTokens(text);
	}

	/// <summary>
	/// All subscription predicates share one shape: with BypassSubscription set and hasPass true
	/// they return a fixed answer, otherwise they compare requireSubscription[index] with 0 or 1,
	/// and an index past the list returns a fixed fallback. Here the answers are true, then flag ==
	/// 1, then fallback true; with flags [1, 0], index 0 gives true, 1 gives false and 5 gives
	/// true. A negative index throws ArgumentOutOfRangeException.
	/// </summary>
	public bool IsChoicePassExpired(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	/// <summary>
	/// Returns true on bypass, then flag == 0, with fallback true.
	/// </summary>
	public bool IsChoiceGrantedByPass(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	/// <summary>
	/// Returns true on bypass, then flag == 0, but falls back to false for unlisted indices.
	/// </summary>
	public bool IsChoiceFlaggedSubscriptionOnly(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 1, with fallback false; only an explicit 1 without
	/// bypass returns true.
	/// </summary>
	public bool IsChoiceBlockedForPremium(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceLimitedTier(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 0, with fallback true.
	/// </summary>
	public bool IsChoiceUnmetRequirement(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceFreeAfterPass(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	public bool IsChoiceNotOwnedBySubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	/// <summary>
	/// Returns true on bypass, then flag == 0, with fallback true, so only an explicit 1 without
	/// bypass returns false.
	/// </summary>
	public bool IsChoiceAvailableWithSubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceOwnedWithoutSubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	public bool IsChoiceDisabledForPlayer(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 1, with fallback true.
	/// </summary>
	public bool IsChoiceLockedForPremium(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	public bool IsChoiceClosedOrUnowned(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceReservedForPremium(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceFreeWithoutPass(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	public bool IsChoiceFlaggedByPass(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceSubscriptionAllowed(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	/// <summary>
	/// Returns true on bypass, then flag == 1, with fallback false.
	/// </summary>
	public bool CanSelectSubscriptionChoice(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceOpenOrSubscribed(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	public bool IsChoiceGatedByPremium(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceOpenForPremium(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	public bool IsChoiceBypassed(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	public bool IsChoiceVisibleToSubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 0, with fallback true.
	/// </summary>
	public bool IsChoiceHiddenFromSubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceLockedForSubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceOpenForSubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceSkippedBySubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 1, with fallback true.
	/// </summary>
	public bool IsChoiceUnavailableForNonSubscriber(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	public bool IsChoiceOpenWithoutSubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	public bool IsChoiceRequiredFlagSet(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return false;
	}

	public bool IsChoiceMissingSubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	public bool IsChoiceNotReady(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return true;
	}

	/// <summary>
	/// Returns false on bypass, then flag == 0, with fallback false; only an explicit 0 without
	/// bypass returns true.
	/// </summary>
	public bool IsChoiceRequiresSubscription(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return false;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 0;
		}
		return false;
	}

	/// <summary>
	/// Returns true on bypass, then flag == 1, with fallback true, so only an explicit 0 without
	/// bypass returns false.
	/// </summary>
	public bool IsChoiceSubscriptionLocked(int index, bool hasPass)
	{
		if (BypassSubscription && hasPass)
		{
			return true;
		}
		if (index < requireSubscription.Count)
		{
			return requireSubscription[index] == 1;
		}
		return true;
	}

	/// <summary>
	/// Returns false when a list's count differs from expectedCount. Empty lists are exempt, and
	/// CostTotals and StatValues are also exempt with exactly one entry because they use &gt; 1.
	/// With CostTotals 1, StatValues 0, Options 3 and an expected count of 3, the result is true.
	/// </summary>
	public bool HasConsistentCostCounts(int expectedCount)
	{
		if ((CostTotals.Count > 1 && CostTotals.Count != expectedCount) || (StatValues.Count > 1 && StatValues.Count != expectedCount) || (Options.Count > 0 && Options.Count != expectedCount))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses &gt; 0 for CostTotals and StatValues but &gt; 1 for Options, so a single option never
	/// triggers a mismatch.
	/// </summary>
	public bool HasCostCountMismatch(int expectedCount)
	{
		if ((CostTotals.Count > 0 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Every non-empty list is checked. With CostTotals 1 and an expected count of 3 this returns
	/// true, unlike HasConsistentCostCounts.
	/// </summary>
	public bool HasAnyCostMismatch(int expectedCount)
	{
		if ((CostTotals.Count > 0 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 0 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses &gt; 1 for all three lists, so any list with one or zero entries is ignored.
	/// </summary>
	public bool HasConsistentCounts(int expectedCount)
	{
		if ((CostTotals.Count > 1 && CostTotals.Count != expectedCount) || (StatValues.Count > 1 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exempts a single CostTotals entry but checks StatValues and Options whenever they are
	/// non-empty.
	/// </summary>
	public bool HasCostOrStatMismatch(int expectedCount)
	{
		if ((CostTotals.Count > 1 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 0 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the same condition as HasAnyCostMismatch.
	/// </summary>
	public bool HasAnyCostOrStat(int expectedCount)
	{
		if ((CostTotals.Count > 0 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 0 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns exactly the negation of HasConsistentCounts for the same expectedCount.
	/// </summary>
	public bool HasMismatchedCounts(int expectedCount)
	{
		if ((CostTotals.Count > 1 && CostTotals.Count != expectedCount) || (StatValues.Count > 1 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Exempts a single option but checks CostTotals and StatValues whenever they are non-empty.
	/// </summary>
	public bool HasAnyPremiumMismatch(int expectedCount)
	{
		if ((CostTotals.Count > 0 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns exactly the negation of HasAnyPremiumMismatch.
	/// </summary>
	public bool HasConsistentCountsAlt(int expectedCount)
	{
		if ((CostTotals.Count > 0 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exempts single entries in CostTotals and Options, but checks StatValues whenever it is
	/// non-empty.
	/// </summary>
	public bool HasConsistentCountsBeta(int expectedCount)
	{
		if ((CostTotals.Count > 1 && CostTotals.Count != expectedCount) || (StatValues.Count > 0 && StatValues.Count != expectedCount) || (Options.Count > 1 && Options.Count != expectedCount))
		{
			return false;
		}
		return true;
	}
}
