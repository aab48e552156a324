/*
 * The routine RunPreloadRoutine hands out (StartLoadCoroutine, after a card unlock with SP asks
 * the lobby to continue): it runs the owner's ReopenCardOptionsRoutine, which waits half a second
 * and reopens the card options popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class SceneLobbyManager2
{
	private sealed class ProfileLoadRoutineState : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		private IEnumerator steps;

		public SceneLobbyManager2 owner;

		public ProfileLoadRoutineState(int initialState)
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
				steps = owner.ReopenCardOptionsRoutine();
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
