/*
 * Choice button handlers of ChoiceExtendedManager for the positions that have no handler in the
 * other pieces: each records its choice index on the session and raises OnStoryChoiceClick, like
 * SelectChoice16.
 */
using UnityEngine;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	private void SelectChoice3()
	{
		SelectChoiceAt(3);
	}

	private void SelectChoice15()
	{
		SelectChoiceAt(15);
	}

	private void SelectChoice17()
	{
		SelectChoiceAt(17);
	}

	private void SelectChoice18()
	{
		SelectChoiceAt(18);
	}

	private void SelectChoice22()
	{
		SelectChoiceAt(22);
	}

	private void SelectChoice23()
	{
		SelectChoiceAt(23);
	}

	private void SelectChoiceAt(int choiceIndex)
	{
		choiceSession.OnCheckpointReached(choiceIndex);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}
}
