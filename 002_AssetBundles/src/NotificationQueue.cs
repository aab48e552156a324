/*
 * Notices are collected in one shared static list and later split into batches. Each round of the
 * batching loop takes the first notice not yet taken and picks a group from it: an empty sprite
 * name selects every generic notice, and otherwise the number parsed from its sprite name selects
 * every notice with that number. Of a numbered group, only one notice is returned.
 */
using System;
using System.Collections.Generic;

public class NotificationQueue
{
	public static List<NotificationEntry> PendingNotifications = new List<NotificationEntry>();

	/// <summary>
	/// A failure here is logged and the notice is not queued.
	/// </summary>
	public static void PostponeNotification(SendNotifStep node)
	{
		try
		{
			NotificationEntry item = new NotificationEntry();
			item.Title = node.LocalizedTitle1();
			// Blank or null text becomes "", so the Length checks in PopAllNotifications never
			// meet null.
			if (item.Title == null || item.Title.Length == 0)
			{
				item.Title = "";
			}
			item.Body = node.LocalizedBody7();
			if (item.Body == null || item.Body.Length == 0)
			{
				item.Body = "";
			}
			item.DelayMilliseconds = node.DelayMilliseconds;
			item.SpriteName = node.SpriteName;
			if (item.SpriteName == null || item.SpriteName.Length == 0)
			{
				item.SpriteName = "";
			}
			GameUtils.LogDebugIfEnabledFlag("StoryNotificationsManager.PostponeNotification(): " + item.Title + ", " + item.Body + ", " + item.DelayMilliseconds.ToString() + ", " + item.SpriteName);
			PendingNotifications.Add(item);
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	public static List<NotificationEntry> PopAllNotifications()
	{
		List<NotificationEntry> result = new List<NotificationEntry>();
		try
		{
			if (PendingNotifications.Count == 0)
			{
				return result;
			}
			bool done = false;
			int safeIterationsCounter = 0;
			while (!done)
			{
				done = true;
				// The value -2 means no notice is left to take, -1 means the generic group, and 0
				// or more is a story index.
				int storyIndex = -2;
				for (int i = 0; i < PendingNotifications.Count; i++)
				{
					if (storyIndex == -2 && !PendingNotifications[i].IsPopped)
					{
						if (PendingNotifications[i].SpriteName.Length == 0)
						{
							storyIndex = -1;
							break;
						}
						else
						{
							try
							{
								storyIndex = int.Parse(GameUtils.KeepDigitChars(PendingNotifications[i].SpriteName));
								break;
							}
							catch (Exception ex)
							{
								GameUtils.LogException3(ex);
							}
						}
					}
				}
				if (storyIndex == -2)
				{
					break;
				}
				NotificationEntry bestEntry = null;
				for (int j = 0; j < PendingNotifications.Count; j++)
				{
					// All untaken generic notices are taken together in this round.
					if (storyIndex == -1 && !PendingNotifications[j].IsPopped && PendingNotifications[j].SpriteName.Length == 0)
					{
						PendingNotifications[j].IsPopped = true;
						result.Add(PendingNotifications[j]);
						done = false;
						GameUtils.LogDebugIfEnabledFlag("StoryNotificationsManager.PopNotifications(generic): " + PendingNotifications[j].Title + ", " + PendingNotifications[j].Body + ", " + PendingNotifications[j].DelayMilliseconds.ToString() + ", " + PendingNotifications[j].SpriteName);
					}
					else if (storyIndex >= 0 && !PendingNotifications[j].IsPopped && PendingNotifications[j].SpriteName.Length > 0)
					{
						int entryIndex = -1;
						try
						{
							entryIndex = int.Parse(GameUtils.KeepDigitChars(PendingNotifications[j].SpriteName));
						}
						catch (Exception ex2)
						{
							GameUtils.LogException3(ex2);
						}
						// Every notice with the chosen index is marked taken, but only bestEntry
						// is returned. For indexes 12, 12 and 3, round one returns one of the two
						// 12s, and round two returns the 3.
						if (entryIndex == storyIndex && entryIndex >= 0)
						{
							if (bestEntry == null)
							{
								bestEntry = PendingNotifications[j];
							}
							if (bestEntry != null)
							{
								// A rank of 0 or more makes this notice replace the current best.
								int rank = Account.Instance2.FindRankIndex(PendingNotifications[j].SpriteName, bestEntry.SpriteName);
								if (rank >= 0)
								{
									GameUtils.LogDebugIfEnabledFlag("StoryNotificationsManager.PopNotifications(topli): top match percent is higher (" + rank.ToString() + ") for " + PendingNotifications[j].SpriteName + " than for " + bestEntry.SpriteName);
									bestEntry = PendingNotifications[j];
								}
							}
							PendingNotifications[j].IsPopped = true;
						}
					}
				}
				if (storyIndex >= 0 && bestEntry != null)
				{
					result.Add(bestEntry);
					GameUtils.LogDebugIfEnabledFlag("StoryNotificationsManager.PopNotifications(topli): " + bestEntry.Title + ", " + bestEntry.Body + ", " + bestEntry.DelayMilliseconds.ToString() + ", " + bestEntry.SpriteName);
					done = false;
				}
				safeIterationsCounter++;
				// This caps the number of rounds at 1000.
				if (safeIterationsCounter > 1000)
				{
					GameUtils.LogDebugIfEnabledFlag("StoryNotificationsManager.PopNotifications(): safeIterationsCounter > 1000 reached, force break!");
					break;
				}
			}
			// Untaken notices are dropped here too. If an exception occurs earlier, the list is
			// kept and a partial result is returned.
			PendingNotifications.Clear();
		}
		catch (Exception ex3)
		{
			GameUtils.LogException3(ex3);
		}
		return result;
	}
}
