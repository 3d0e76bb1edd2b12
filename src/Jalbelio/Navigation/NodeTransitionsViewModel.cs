using System;
using System.Collections.Generic;
using Jalbelio.Base;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Tracks the modals' in and out animations; callbacks wait for the running ones to end.
	/// </summary>
	public class NodeTransitionsViewModel : MHModel
	{
		private int running;
		private List<Action> callbacks = new List<Action>();

		public void BeginTransition()
		{
			running++;
		}

		public void EndTransition()
		{
			if (running == 0) return;
			running--;
			if (running == 0) RunCallbacks();
		}

		/// <summary>
		/// Runs the callback when the current transitions end, or at once when none runs.
		/// </summary>
		public void AddCallbackToCurrentTransition(Action callback)
		{
			callbacks.Add(callback);
			if (running == 0) RunCallbacks();
		}

		/// <summary>
		/// Forgets the running transitions and the callbacks still waiting.
		/// </summary>
		public void ForceClear()
		{
			running = 0;
			callbacks.Clear();
		}

		private void RunCallbacks()
		{
			Action[] due = callbacks.ToArray();
			callbacks.Clear();
			foreach (Action callback in due) callback();
		}
	}
}
