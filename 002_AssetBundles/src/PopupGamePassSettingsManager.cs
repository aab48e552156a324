/*
 * Drives a popup of six on/off toggles, each stored as 0 or 1 in a field of Account.Instance2,
 * where 1 shows the On object and any other value shows the Off object. A click handler checks and
 * clears that toggle's clickable flag, writes the new value, then schedules the matching Refresh
 * method 0.1 seconds later by name, which redraws the toggle and sets the flag back. Turning
 * fast-forward on zeroes auto-read and vice versa, so those handlers refresh both toggles.
 * OnEnable redraws everything and hides the pass-only blocks when no game pass entry is active,
 * and Show and Hide open and close the popup through GameObject activation.
 */
using UnityEngine;



public class PopupGamePassSettingsManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Each option has a block row plus On and Off objects, and its Refresh method shows exactly
	/// one of On and Off.
	/// </summary>
	public UnityEngine.GameObject hardSpendBlock;

	public UnityEngine.GameObject hardSpendOn;

	public UnityEngine.GameObject hardSpendOff;

	public UnityEngine.GameObject undoBlock;

	public UnityEngine.GameObject undoOn;

	public UnityEngine.GameObject undoOff;

	public UnityEngine.GameObject loveInterestsBlock;

	public UnityEngine.GameObject loveInterestsOn;

	public UnityEngine.GameObject loveInterestsOff;

	public UnityEngine.GameObject statsBlock;

	public UnityEngine.GameObject statsOn;

	public UnityEngine.GameObject statsOff;

	public UnityEngine.GameObject fastForwardBlock;

	public UnityEngine.GameObject fastForwardOn;

	public UnityEngine.GameObject fastForwardOff;

	/// <summary>
	/// This may be left unassigned: every use is null-checked, and without it the auto-read On and
	/// Off objects are never touched.
	/// </summary>
	public UnityEngine.GameObject autoReadBlock;

	public UnityEngine.GameObject autoReadOn;

	public UnityEngine.GameObject autoReadOff;

	/// <summary>
	/// Event name that Hide sends through EventDispatcher, with 0f as the payload.
	/// </summary>
	public static string onPopupGamePassSettingsManagerClose = "OnPopupGamePassSettingsManagerClose";

	/// <summary>
	/// Per-toggle click locks: a click handler clears one and only the matching Refresh sets it
	/// back, so repeat taps within the 0.1 second delay are ignored.
	/// </summary>
	private System.Boolean hardSpendClickable = true;

	private System.Boolean undoClickable = true;

	private System.Boolean loveInterestsClickable = true;

	private System.Boolean statsClickable = true;

	private System.Boolean fastForwardClickable = true;

	private System.Boolean autoReadClickable = true;



	/// <summary>
	/// Clicking the Off object turns undo on: WinCount becomes 1, which RefreshUndo draws as On.
	/// </summary>
	public void OnUndoOffClick()
	{
		bool _b = this.undoClickable;

		if (_b != true)
		{
			return;
		}

		this.undoClickable = false;
		Account.Instance2.WinCount = 1;
		// Invoke finds the method by its string name, so renaming a Refresh method stops the
		// redraw and leaves the toggle locked for good.
		this.Invoke("RefreshUndo", 0.1f);
	}

	/// <summary>
	/// Turns auto-read off by writing 0, and leaves fast-forward alone because switching one off
	/// cannot break the exclusion.
	/// </summary>
	public void OnAutoReadOnClick()
	{
		System.Boolean _b1 = this.autoReadClickable;

		if (_b1 != true)
		{
			return;
		}

		this.autoReadClickable = false;
		Account.Instance2.ExperiencePoints = 0;
		this.Invoke("RefreshAutoRead", 0.1f);
	}

	public void OnHardSpendOffClick()
	{
		bool _b = this.hardSpendClickable;

		if (_b != true)
		{
			return;
		}

		this.hardSpendClickable = false;
		Account.Instance2.RankPoints = 1;
		this.Invoke("RefreshHardSpend", 0.1f);
	}

	public void OnFastForwardOnClick()
	{
		bool _b2 = this.fastForwardClickable;

		if (_b2 != true)
		{
			return;
		}

		this.fastForwardClickable = false;
		Account.Instance2.SentGiftCount = 0;
		this.Invoke("RefreshFastForward", 0.1f);
	}

	/// <summary>
	/// Releases the modal flag that OnEnable set.
	/// </summary>
	private void OnDisable()
	{
		StoryInterfaceHeaderManager.modalDialogActive = false;
		var result = AppManager.isQuitting;
	}

	public void OnStatsOffClick()
	{
		bool _b = this.statsClickable;

		if (_b != true)
		{
			return;
		}

		this.statsClickable = false;
		Account.Instance2.ReceivedGiftCount = 1;
		this.Invoke("RefreshStats", 0.1f);
	}

	private void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}

	public void OnLoveInterestsOffClick()
	{
		System.Boolean _b = this.loveInterestsClickable;

		if (_b != true)
		{
			return;
		}

		this.loveInterestsClickable = false;
		Account.Instance2.MessageCount = 1;
		this.Invoke("RefreshLoveInterests", 0.1f);
	}

	/// <summary>
	/// Turning fast-forward on (SentGiftCount 1) forces auto-read off (ExperiencePoints 0) and
	/// redraws both, which keeps the two exclusive.
	/// </summary>
	public void OnFastForwardOffClick()
	{
		System.Boolean _b5 = this.fastForwardClickable;

		if (_b5 != true)
		{
			return;
		}

		this.fastForwardClickable = false;
		Account.Instance2.SentGiftCount = 1;
		Account.Instance2.ExperiencePoints = 0;

		this.Invoke("RefreshFastForward", 0.1f);
		this.Invoke("RefreshAutoRead", 0.1f);
	}

	/// <summary>
	/// Redraws hard spend from RankPoints: 1 shows On, and any other value, such as 0, shows Off.
	/// It also re-shows the block, so it must run before pass-only blocks are hidden.
	/// </summary>
	private void RefreshHardSpend()
	{
		this.hardSpendClickable = true;
		this.hardSpendBlock.SetActive(true);

		if (Account.Instance2.RankPoints == 1)
		{
			this.hardSpendOn.SetActive(true);
			this.hardSpendOff.SetActive(false);
		}
		else
		{
			this.hardSpendOn.SetActive(false);
			this.hardSpendOff.SetActive(true);
		}
	}

	public void OnStatsOnClick()
	{
		bool _b = this.statsClickable;

		if (_b != true)
		{
			return;
		}

		this.statsClickable = false;
		Account.Instance2.ReceivedGiftCount = 0;
		this.Invoke("RefreshStats", 0.1f);
	}

	/// <summary>
	/// Works like OnFastForwardOffClick with the roles swapped: starting from fast-forward 1 and
	/// auto-read 0, the result is fast-forward 0 and auto-read 1.
	/// </summary>
	public void OnAutoReadOffClick()
	{
		bool _b5 = this.autoReadClickable;

		if (_b5 != true)
		{
			return;
		}

		this.autoReadClickable = false;
		Account.Instance2.ExperiencePoints = 1;
		Account.Instance2.SentGiftCount = 0;

		this.Invoke("RefreshAutoRead", 0.1f);
		this.Invoke("RefreshFastForward", 0.1f);
	}

	private void OnEnable()
	{
		StoryInterfaceHeaderManager.modalDialogActive = true;
		// Clears every lock, so each toggle starts clickable whatever a previous showing left
		// pending.
		this.hardSpendClickable = true;
		this.undoClickable = true;
		this.loveInterestsClickable = true;
		this.statsClickable = true;
		this.fastForwardClickable = true;
		this.autoReadClickable = true;

		this.RefreshHardSpend();
		this.RefreshUndo();
		this.RefreshLoveInterests();
		this.RefreshStats();
		this.RefreshFastForward();
		this.RefreshAutoRead();

		// This check runs after the Refresh calls because they re-activate every block. If it ran
		// earlier, they would undo the hiding.
		PassProductInfo gamePassInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);

		// With no active game pass entry, hard spend, fast-forward and auto-read stay hidden,
		// while undo, romance markers and stats stay visible.
		if (gamePassInfo == null)
		{
			this.hardSpendBlock.gameObject.SetActive(false);
			this.fastForwardBlock.gameObject.SetActive(false);

			if (null != this.autoReadBlock)
			{
				this.autoReadBlock.gameObject.SetActive(false);
			}

			return;
		}

		this.hardSpendBlock.gameObject.SetActive(true);
		this.fastForwardBlock.gameObject.SetActive(true);

		if (null != this.autoReadBlock)
		{
			this.autoReadBlock.gameObject.SetActive(true);
		}
	}

	public void OnUndoOnClick()
	{
		bool _b = this.undoClickable;

		if (_b != true)
		{
			return;
		}

		this.undoClickable = false;
		Account.Instance2.WinCount = 0;
		this.Invoke("RefreshUndo", 0.1f);
	}

	public void OnLoveInterestsOnClick()
	{
		bool _b = this.loveInterestsClickable;

		if (_b != true)
		{
			return;
		}

		this.loveInterestsClickable = false;
		Account.Instance2.MessageCount = 0;
		this.Invoke("RefreshLoveInterests", 0.1f);
	}

	private void RefreshLoveInterests()
	{
		this.loveInterestsClickable = true;
		this.loveInterestsBlock.SetActive(true);

		if (Account.Instance2.MessageCount == 1)
		{
			this.loveInterestsOn.SetActive(true);
			this.loveInterestsOff.SetActive(false);
		}
		else
		{
			this.loveInterestsOn.SetActive(false);
			this.loveInterestsOff.SetActive(true);
		}
	}

	private void RefreshStats()
	{
		this.statsClickable = true;
		this.statsBlock.SetActive(true);

		if (Account.Instance2.ReceivedGiftCount == 1)
		{
			this.statsOn.SetActive(true);
			this.statsOff.SetActive(false);
		}
		else
		{
			this.statsOn.SetActive(false);
			this.statsOff.SetActive(true);
		}
	}

	/// <summary>
	/// Unlike the other Refresh methods, this one returns early when autoReadBlock is unassigned,
	/// but it still clears the lock first.
	/// </summary>
	private void RefreshAutoRead()
	{
		this.autoReadClickable = true;

		if (null != this.autoReadBlock)
		{
			this.autoReadBlock.SetActive(true);
		}
		else
		{
			return;
		}

		if (Account.Instance2.ExperiencePoints == 1)
		{
			this.autoReadOn.SetActive(true);
			this.autoReadOff.SetActive(false);
		}
		else
		{
			this.autoReadOn.SetActive(false);
			this.autoReadOff.SetActive(true);
		}
	}

	private void RefreshFastForward()
	{
		this.fastForwardClickable = true;
		this.fastForwardBlock.SetActive(true);

		if (Account.Instance2.SentGiftCount == 1)
		{
			this.fastForwardOn.SetActive(true);
			this.fastForwardOff.SetActive(false);
		}
		else
		{
			this.fastForwardOn.SetActive(false);
			this.fastForwardOff.SetActive(true);
		}
	}

	public void OnHardSpendOnClick()
	{
		bool _b = this.hardSpendClickable;

		if (_b != true)
		{
			return;
		}

		this.hardSpendClickable = false;
		Account.Instance2.RankPoints = 0;
		this.Invoke("RefreshHardSpend", 0.1f);
	}

	/// <summary>
	/// Activation triggers OnEnable, which does the full redraw.
	/// </summary>
	public void Show()
	{
		this.gameObject.SetActive(true);
	}

	private void RefreshUndo()
	{
		this.undoClickable = true;
		this.undoBlock.SetActive(true);

		if (Account.Instance2.WinCount == 1)
		{
			this.undoOn.SetActive(true);
			this.undoOff.SetActive(false);
		}
		else
		{
			this.undoOn.SetActive(false);
			this.undoOff.SetActive(true);
		}
	}

	public void Hide()
	{
		// The close event goes out before deactivation, so listeners run while the popup is still
		// active and before OnDisable clears the modal flag.
		EventDispatcher.Instance.Dispatch(onPopupGamePassSettingsManagerClose, 0f);
		this.gameObject.SetActive(false);
	}
}
