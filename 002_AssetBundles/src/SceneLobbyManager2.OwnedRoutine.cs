/*
 * The routine objects the lobby's Run...Routine builders hand out ({ owner = this } at state 0):
 * each runs one iterator method of the owner to its end, step by step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public partial class SceneLobbyManager2
{
	private abstract class OwnedRoutine : IEnumerator<object>, IEnumerator, IDisposable
	{
		private int state;
		private object current;
		private IEnumerator steps;

		public SceneLobbyManager2 owner;

		protected OwnedRoutine(int initialState)
		{
			state = initialState;
		}

		/// <summary>The owner's iterator this routine runs.</summary>
		protected abstract IEnumerator Steps();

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
				steps = Steps();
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
