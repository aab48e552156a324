/*
 * One anthology's lounge, built by LoungeDataLoader from the lounge settings, mapping, rules and
 * props tables: the anthology (preview) index, whether the lounge is open for purchase, its
 * counter records (environment and music slots) and the characters mapped to it, each a
 * NameRegistry holding that character's shop offers.
 *
 * The loader and lobby pieces read and write these values under several names; every name below
 * stands for the same stored value, so a group filled by one loader variant reads the same
 * through any other.
 */
using System.Collections.Generic;

public class LoungeGroup
{
	public int PreviewIndex;
	public bool IsPurchasable;
	public List<CounterRecord> Counters = new List<CounterRecord>();
	public List<NameRegistry> Characters = new List<NameRegistry>();

	public int Id { get { return PreviewIndex; } set { PreviewIndex = value; } }
	public int GroupId { get { return PreviewIndex; } set { PreviewIndex = value; } }
	public int AnthologyId { get { return PreviewIndex; } set { PreviewIndex = value; } }

	public bool IsDefault { get { return IsPurchasable; } set { IsPurchasable = value; } }
	public bool IsEnabled { get { return IsPurchasable; } set { IsPurchasable = value; } }
	public bool IsAvailable { get { return IsPurchasable; } set { IsPurchasable = value; } }
	public bool PPHDJEGHOPI { get { return IsPurchasable; } set { IsPurchasable = value; } }
	public bool exclusiveStoryOption { get { return IsPurchasable; } set { IsPurchasable = value; } }
	public bool RequiresUnlock { get { return !IsPurchasable; } set { IsPurchasable = !value; } }
	public bool isLocked { get { return !IsPurchasable; } set { IsPurchasable = !value; } }

	public List<CounterRecord> Records { get { return Counters; } }
	public List<CounterRecord> Environments { get { return Counters; } }

	public List<NameRegistry> Members { get { return Characters; } }
	public List<NameRegistry> Registries { get { return Characters; } }
	public List<NameRegistry> Categories { get { return Characters; } }
	public List<NameRegistry> Products { get { return Characters; } }
	public List<NameRegistry> Sections { get { return Characters; } }
	public List<NameRegistry> LoveInterests { get { return Characters; } }

	/// <summary>
	/// The counter record of the given slot (FirstCounter), or null when the group has none.
	/// </summary>
	public CounterRecord FindCounterBySlot(int slot)
	{
		for (int i = 0; i < Counters.Count; i++)
		{
			if (Counters[i].FirstCounter == slot)
			{
				return Counters[i];
			}
		}
		return null;
	}
}
