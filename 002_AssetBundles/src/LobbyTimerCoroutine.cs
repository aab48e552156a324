/*
 * The routine RunDeferredLoadRoutine (and RunLobbyTimer) hands out: it runs the owner's
 * WaitForLobbyPopupsIE, which polls every 0.25 s, for at most 300 s, until no lobby popup is
 * open, clears deferredLoadStarted and then checks the daily return reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class SceneLobbyManager2
{
	private sealed class LobbyTimerCoroutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		private IEnumerator steps;

		public SceneLobbyManager2 owner;

		public LobbyTimerCoroutine(int initialState)
		{
			state = initialState;
		}

		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			if (state < 0)
			{
				return false;
			}
			if (null == steps)
			{
				steps = owner.WaitForLobbyPopupsIE();
			}
			if (steps.MoveNext())
			{
				current = steps.Current;
				state = 1;
				return true;
			}
			state = -1;
			return false;
		}

		object IEnumerator<object>.Current
		{
			get
			{
				return current;
			}
		}

		void IEnumerator.Reset()
		{
			throw new NotSupportedException();
		}

		object IEnumerator.Current
		{
			get
			{
				return current;
			}
		}
	}
}
