/*
 * The routine RunDeferredLoadRoutine (and RunLobbyTimer) hands out: it runs the owner's
 * WaitForLobbyPopupsIE, which polls every 0.25 s, for at most 300 s, until no lobby popup is
 * open, clears deferredLoadStarted and then checks the daily return reward.
 */
using System.Collections;

public partial class SceneLobbyManager2
{
	private sealed class LobbyTimerCoroutine : OwnedRoutine
	{
		public LobbyTimerCoroutine(int initialState) : base(initialState)
		{
		}

		protected override IEnumerator Steps()
		{
			return owner.WaitForLobbyPopupsIE();
		}
	}
}
