using UnityEngine.Events;
using Jalbelio.Base;

/// <summary>
/// A named animation trigger: AnimationHelper fires the CustomEvent of those whose ID matches.
/// </summary>
public class TriggerCustom : MHBehaviour
{
	public string ID;
	public UnityEvent CustomEvent = new UnityEvent();

	public void TriggerCustomEvent()
	{
		CustomEvent.Invoke();
	}
}
