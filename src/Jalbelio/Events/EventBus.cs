/*
 * Listeners are filed by exact event type. A sticky event is stored under its runtime type when
 * published and is replayed at once to each later AddListener of that type. Removal marks a
 * listener as removed as well as dropping it, so a Publish already looping over its snapshot skips
 * it.
 */
using System;
using System.Collections.Generic;

namespace Jalbelio.Events
{
	/// <summary>
	/// Delivers an event synchronously to the listeners of its exact type, in the order they were
	/// added. A listener's exception reaches the publisher.
	/// </summary>
	public class EventBus : IEventBus
	{
		private static EventBus instance;
		public static EventBus Instance
		{
			get
			{
				if (instance == null) instance = new EventBus();
				return instance;
			}
		}

		private class Listener
		{
			public object owner;
			public Delegate callback;
			public Action<GameEvent> call;
			public bool removed;
		}

		private readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();
		private readonly Dictionary<Type, GameEvent> stickyEvents = new Dictionary<Type, GameEvent>();

		public void AddListener<T>(object owner, Action<T> listener) where T : GameEvent
		{
			List<Listener> list;
			if (!listeners.TryGetValue(typeof(T), out list))
			{
				list = new List<Listener>();
				listeners[typeof(T)] = list;
			}
			// The wrapper casts back to T, which holds because events are filed under their
			// runtime type.
			list.Add(new Listener { owner = owner, callback = listener, call = e => listener((T)e) });

			GameEvent sticky;
			// Replayed only when T is exactly the stored event's runtime type; a listener for a
			// base channel type gets nothing.
			if (stickyEvents.TryGetValue(typeof(T), out sticky)) listener((T)sticky);
		}

		public void RemoveListener<T>(object owner, Action<T> listener) where T : GameEvent
		{
			List<Listener> list;
			if (!listeners.TryGetValue(typeof(T), out list)) return;
			// Every entry with the same owner and an equal delegate goes, duplicates included.
			foreach (var item in list.FindAll(l => l.owner == owner && l.callback.Equals(listener)))
			{
				item.removed = true;
				list.Remove(item);
			}
		}

		public void RemoveAllListeners(object owner)
		{
			foreach (var list in listeners.Values)
			{
				foreach (var item in list.FindAll(l => l.owner == owner))
				{
					item.removed = true;
					list.Remove(item);
				}
			}
		}

		public void Publish<T>(T gameEvent) where T : GameEvent
		{
			// Keyed by the runtime type rather than T, so publishing through a base-typed variable
			// still reaches the derived type's listeners.
			Type type = gameEvent.GetType();
			if (gameEvent is StickyChannel) stickyEvents[type] = gameEvent;

			List<Listener> list;
			if (!listeners.TryGetValue(type, out list)) return;
			// The snapshot lets listeners add or remove listeners during delivery; ones added now
			// wait for the next Publish.
			foreach (var item in list.ToArray())
			{
				if (!item.removed) item.call(gameEvent);
			}
		}
	}
}
