/*
 * The contract EventBus implements, so a component such as the dashboard controller can keep a bus
 * of its own.
 */
using System;

namespace Jalbelio.Events
{
	public interface IEventBus
	{
		void AddListener<T>(object owner, Action<T> listener) where T : GameEvent;
		void RemoveListener<T>(object owner, Action<T> listener) where T : GameEvent;
		void RemoveAllListeners(object owner);
		void Publish<T>(T gameEvent) where T : GameEvent;
	}
}
