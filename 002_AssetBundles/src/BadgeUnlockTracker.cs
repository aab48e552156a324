/*
 * Computes social-badge unlocks and per-badge progress percentages for the current player, held in
 * a singleton created on first access. ReloadBadgesSplitByComma clears all progress, parses the
 * language-specific list of badge anthology ids, sizes one love-interest counter per id, then runs
 * each badge check in turn. It finishes by setting paused, so later reloads do nothing until
 * ResumeUpdates. Between reloads, OnLoveInterestIncreased updates badges 5 to 7 from those
 * counters. Every unlock goes through UnlockSocialBadge, which records the id and queues a
 * notification only when the profile does not already hold that badge's key.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class BadgeUnlockTracker
{
	private static BadgeUnlockTracker instance;

	/// <summary>
	/// Holds one counter per entry of badgeAnthologyIds, at the same index. It is null when the id
	/// list is empty or failed to load, and then OnLoveInterestIncreased only logs a warning.
	/// </summary>
	private int[] loveInterestCounters;

	/// <summary>
	/// Left null rather than empty, so later checks only need to test for null.
	/// </summary>
	private int[] badgeAnthologyIds = null;

	/// <summary>
	/// Set at the end of every reload, even one that threw, so each reload runs once per
	/// ResumeUpdates.
	/// </summary>
	private bool paused = false;

	/// <summary>
	/// Rebuilt on every reload; UnlockSocialBadge checks it so each badge id is handled once per
	/// reload.
	/// </summary>
	public List<int> UnlockedBadges = new List<int>();

	/// <summary>
	/// Indexed by badge id. Revision badges use 100 plus the record index, so the record count must
	/// stay below 900.
	/// </summary>
	private int[] badgeProgress = new int[1000];

	/// <summary>
	/// Holds ChainText keys already counted, so repeating a choice never raises a counter twice. It
	/// is cleared on reload.
	/// </summary>
	private List<string> countedKeys = new List<string>();

	public void ReloadBadgesSplitByComma()
	{
		if (paused)
		{
			return;
		}
		try
		{
			// Zeroes every slot so badges whose checks return early keep no stale percentage.
			for (int i = 0; i < badgeProgress.Length; i++)
			{
				badgeProgress[i] = 0;
			}
			try
			{
				// Any language not matched below uses the English list.
				if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesRu, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.tr)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesTr, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.es)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesEs, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.pl)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesPl, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ro)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesRo, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.cz)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesCz, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.de)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesDe, ',');
				}
				else if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.fr)
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesFr, ',');
				}
				else
				{
					badgeAnthologyIds = GameUtils.ParseIntArrayAlt(AssetsManager.Instance2.lobbyDataAsset.completedAnthologiesForBadgesEn, ',');
				}
				// An empty parse result is turned into null so both arrays share one "not loaded"
				// state.
				if (badgeAnthologyIds.Length != 0)
				{
					loveInterestCounters = new int[badgeAnthologyIds.Length];
					for (int i = 0; i < loveInterestCounters.Length; i++)
					{
						loveInterestCounters[i] = 0;
					}
				}
				else
				{
					loveInterestCounters = null;
					badgeAnthologyIds = null;
				}
			}
			catch (System.Exception ex)
			{
				// On a parse failure, anthology-based badges are skipped, but the social checks
				// below still run.
				GameUtils.LogException2(ex);
				loveInterestCounters = null;
				badgeAnthologyIds = null;
			}
			// Unlocks are re-derived from scratch each reload. UnlockSocialBadge then filters out
			// badges already stored on the profile, so they raise no new notification.
			countedKeys = new List<string>();
			UnlockedBadges = new List<int>();
			// Badge 0 unlocks if any entry of Badges equals 0. Badges 2 and 10 below follow
			// the same rule for the values 2 and 10.
			for (int num = 0; num < Account.Instance2.Profile.Badges.Count; num++)
			{
				if (Account.Instance2.Profile.Badges[num].AsInt == 0)
				{
					UnlockSocialBadge(0);
					break;
				}
			}
			// Badge 1 is always unlocked; its profile key also carries AccountYear.
			UnlockSocialBadge(1);
			for (int j = 0; j < Account.Instance2.Profile.Badges.Count; j++)
			{
				if (2 == Account.Instance2.Profile.Badges[j].AsInt)
				{
					UnlockSocialBadge(2);
					break;
				}
			}
			UpdateAnthologyCompletionProgress();
			UpdateThresholdProgress();
			if (badgeAnthologyIds != null)
			{
				int num2 = 0;
				List<int> list = Account.Instance2.GetFullyAvailableAnthologies();
				for (int i = 0; i < badgeAnthologyIds.Length; i++)
				{
					if (list.Contains(badgeAnthologyIds[i]))
					{
						num2++;
					}
				}
				if (num2 >= badgeAnthologyIds.Length)
				{
					UnlockSocialBadge(8);
					badgeProgress[8] = 100;
				}
				else
				{
					// Rounds up and is capped at 99 until every id is available. For example, 7 of
					// 10 gives 70, while 199 of 200 gives 99.5, which rounds up to 100 and is then
					// clamped to 99.
					double percent = (double)num2 / (double)badgeAnthologyIds.Length * 100.0;
					badgeProgress[8] = (int)Mathf.Ceil((float)percent);
					if (badgeProgress[8] >= 100)
					{
						badgeProgress[8] = 99;
					}
				}
			}
			if (Account.Instance2.Profile.DrawCount >= GameBalance.Instance.GetSbdgValue(9))
			{
				UnlockSocialBadge(9);
			}
			for (int k = 0; k < Account.Instance2.Profile.Badges.Count; k++)
			{
				if (10 == Account.Instance2.Profile.Badges[k].AsInt)
				{
					UnlockSocialBadge(10);
					break;
				}
			}
			// These two calls must stay last because both compare against UnlockedBadges.Count
			// after all other unlocks.
			AwardRevisionBadgesFromList();
			UnlockNinthBadgeIfComplete();
			MarkProfileModifiedOnBadgeMismatch();
		}
		catch (System.Exception ex2)
		{
			GameUtils.LogException2(ex2);
		}
		paused = true;
	}

	public int GetBadgeValue(int index)
	{
		// No bounds check is made, so the index must be within 0 to 999.
		return badgeProgress[index];
	}

	public void PauseUpdates()
	{
		paused = true;
	}

	private void UpdateThresholdProgress()
	{
		if (badgeAnthologyIds == null)
		{
			return;
		}
		List<ThresholdLookup> list = Account.Instance2.Profile.GetStoryGroups();
		int num = 0;
		for (int i = 0; i < list.Count; i++)
		{
			// Only the first entry with SampleCount 5 is examined. The inner break makes each
			// anthology id count at most once, however many of its points match.
			if (list[i].SampleCount == 5)
			{
				for (int j = 0; j < badgeAnthologyIds.Length; j++)
				{
					for (int k = 0; k < list[i].Points.Count; k++)
					{
						if (badgeAnthologyIds[j] == list[i].Points[k].Column)
						{
							num++;
							break;
						}
					}
				}
				break;
			}
		}
		if (num >= badgeAnthologyIds.Length)
		{
			UnlockSocialBadge(4);
			badgeProgress[4] = 100;
			return;
		}
		double percent = (double)num / (double)badgeAnthologyIds.Length * 100.0;
		badgeProgress[4] = (int)Mathf.Ceil((float)percent);
		if (badgeProgress[4] >= 100)
		{
			badgeProgress[4] = 99;
		}
	}

	public void ResumeUpdates()
	{
		paused = false;
	}

	private int CountUnlockedEntries(JSONArray entries)
	{
		int num = 0;
		for (int i = 0; i < entries.Count; i++)
		{
			if (!((string)entries[i]).Contains("locked"))
			{
				num++;
			}
		}
		return num;
	}

	public void UnlockSocialBadge(int badgeId)
	{
		try
		{
			// A repeated id returns before any profile lookup or notification.
			if (UnlockedBadges.Contains(badgeId))
			{
				return;
			}
			UnlockedBadges.Add(badgeId);
			bool flag = true;
			// For example, badge 5 yields the key "socialbadge5".
			string text = "socialbadge" + badgeId;
			if (badgeId == 1)
			{
				text += Account.Instance2.Profile.AccountYear;
			}
			for (int i = 0; i < Account.Instance2.Profile.BadgeSprites.Count; i++)
			{
				// A key already present in BadgeSprites means the badge is known, so IsModified is
				// not set and no message is queued.
				if (((string)Account.Instance2.Profile.BadgeSprites[i]).Equals(text))
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				Account.Instance2.Profile.IsModified = true;
				NotificationQueue2.Instance.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageNewBadge, badgeId, text);
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException2(ex);
		}
	}

	public void UnlockNinthBadgeIfComplete()
	{
		// Unlocks badge 499 when the unlocked count equals CountBadgesInRange() minus one.
		if (AssetsManager.Instance2.lobbyDataAsset.CountBadgesInRange() - 1 == UnlockedBadges.Count)
		{
			UnlockSocialBadge(499);
		}
	}

	public void MarkProfileModifiedOnBadgeMismatch()
	{
		// Counts the BadgeSprites entries whose text lacks "locked" and sets IsModified when that
		// number differs from the unlocked count.
		if (CountUnlockedEntries(Account.Instance2.Profile.BadgeSprites) != UnlockedBadges.Count)
		{
			Account.Instance2.Profile.IsModified = true;
		}
	}

	public static BadgeUnlockTracker Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new BadgeUnlockTracker();
			}
			return instance;
		}
	}

	public void OnLoveInterestIncreased(TextJoiner choice)
	{
		try
		{
			if (loveInterestCounters == null || badgeAnthologyIds == null)
			{
				GameUtils.LogWarning2("IncreaseLoveInterestCounter(): input data not initialized.");
			}
			else
			{
				// A key seen before is ignored entirely, so no progress is recalculated for it.
				if (countedKeys.Contains(choice.ChainText()))
				{
					return;
				}
				countedKeys.Add(choice.ChainText());
				for (int i = 0; i < badgeAnthologyIds.Length; i++)
				{
					// A choice whose FirstNumber matches no badge anthology still has its key
					// recorded, but it raises no counter.
					if (badgeAnthologyIds[i] == choice.FirstNumber)
					{
						loveInterestCounters[i]++;
						break;
					}
				}
				// Badges 5, 6 and 7 need every anthology counter to reach at least 1, 2 or 3
				// respectively. Their progress is the share of anthologies that meet the
				// threshold. For example, counters {1,0,2,3} give 75, 50 and 25.
				if (!UnlockedBadges.Contains(5))
				{
					bool flag = true;
					int num = 0;
					for (int j = 0; j < loveInterestCounters.Length; j++)
					{
						if (loveInterestCounters[j] < 1)
						{
							flag = false;
						}
						else
						{
							num++;
						}
					}
					if (flag)
					{
						UnlockSocialBadge(5);
						badgeProgress[5] = 100;
					}
					else
					{
						double percent = (double)num / (double)loveInterestCounters.Length * 100.0;
						badgeProgress[5] = (int)Mathf.Ceil((float)percent);
						if (badgeProgress[5] >= 100)
						{
							badgeProgress[5] = 99;
						}
					}
				}
				if (!UnlockedBadges.Contains(6))
				{
					bool flag2 = true;
					int num5 = 0;
					for (int k = 0; k < loveInterestCounters.Length; k++)
					{
						if (loveInterestCounters[k] < 2)
						{
							flag2 = false;
						}
						else
						{
							num5++;
						}
					}
					if (flag2)
					{
						UnlockSocialBadge(6);
						badgeProgress[6] = 100;
					}
					else
					{
						double percent2 = (double)num5 / (double)loveInterestCounters.Length * 100.0;
						badgeProgress[6] = (int)Mathf.Ceil((float)percent2);
						if (badgeProgress[6] >= 100)
						{
							badgeProgress[6] = 99;
						}
					}
				}
				if (!UnlockedBadges.Contains(7))
				{
					bool flag3 = true;
					int num9 = 0;
					for (int l = 0; l < loveInterestCounters.Length; l++)
					{
						if (loveInterestCounters[l] < 3)
						{
							flag3 = false;
						}
						else
						{
							num9++;
						}
					}
					if (flag3)
					{
						UnlockSocialBadge(7);
						badgeProgress[7] = 100;
					}
					else
					{
						double percent3 = (double)num9 / (double)loveInterestCounters.Length * 100.0;
						badgeProgress[7] = (int)Mathf.Ceil((float)percent3);
						if (badgeProgress[7] >= 100)
						{
							badgeProgress[7] = 99;
						}
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException2(ex);
		}
	}

	public void AwardRevisionBadgesFromList()
	{
		try
		{
			int num = RecordStore.Instance.CountRecords();
			for (int i = 0; i < num; i++)
			{
				// A record is considered only if its revision does not exceed the app's revision
				// and its flag is set.
				if (RecordStore.Instance.HasRevisionAtMost(i, AppManager.Instance.GetRevision()) && RecordStore.Instance.HasQfbFlag(i))
				{
					List<int> list = RecordStore.Instance.GetAvcIds(i);
					if (CardCarousel.Instance.AllCardsOwned(list))
					{
						UnlockSocialBadge(100 + i);
						// For an unlocked record, the slot is set to 100 and the continue skips the
						// percentage calculation.
						badgeProgress[100 + i] = 100;
						continue;
					}
					float num2 = CardCarousel.Instance.ComputePercentOwned(list);
					// The percentage is taken as computed and rounded up, with no 99 cap.
					badgeProgress[100 + i] = (int)Mathf.Ceil(num2);
				}
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException2(ex);
		}
	}

	private void UpdateAnthologyCompletionProgress()
	{
		try
		{
			// The owned count is divided by the total from profile data for the same ids to give
			// badge 3's progress.
			int num = Account.Instance2.Profile.CountOwnedMatches(badgeAnthologyIds);
			int num2 = AssetLookup.CountAchievements(AssetsManager.Instance2.profileDataAsset.LoadAchievementNamesF(), badgeAnthologyIds);
			double percent = (double)num / (double)num2 * 100.0;
			badgeProgress[3] = (int)Mathf.Ceil((float)percent);
			// Reaching or exceeding the total unlocks badge 3. Otherwise a rounded-up 100 is held
			// at 99.
			if (num >= num2)
			{
				UnlockSocialBadge(3);
				badgeProgress[3] = 100;
			}
			else if (badgeProgress[3] >= 100)
			{
				badgeProgress[3] = 99;
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException2(ex);
		}
	}
}
