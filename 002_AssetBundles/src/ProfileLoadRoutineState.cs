/*
 * The routine RunPreloadRoutine hands out (StartLoadCoroutine, after a card unlock with SP asks
 * the lobby to continue): it runs the owner's ReopenCardOptionsRoutine, which waits half a second
 * and reopens the card options popup.
 */
using System.Collections;

public partial class SceneLobbyManager2
{
	private sealed class ProfileLoadRoutineState : OwnedRoutine
	{
		public ProfileLoadRoutineState(int initialState) : base(initialState)
		{
		}

		protected override IEnumerator Steps()
		{
			return owner.ReopenCardOptionsRoutine();
		}
	}
}
