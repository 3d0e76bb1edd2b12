using UnityEngine;
using UnityEngine.Events;

namespace AlraVex
{
	/// <summary>
	/// Receives the end events of the ranks' enter and exit animations and passes them on.
	/// </summary>
	public class LeaderboardAnimationsCallbacks : MonoBehaviour
	{
		public UnityEvent AtEnterAnimationFinished = new UnityEvent();
		public UnityEvent AtExitAnimationFinished = new UnityEvent();

		public void EnterAnimationFinished()
		{
			AtEnterAnimationFinished.Invoke();
		}

		public void ExitAnimationFinished()
		{
			AtExitAnimationFinished.Invoke();
		}
	}
}
