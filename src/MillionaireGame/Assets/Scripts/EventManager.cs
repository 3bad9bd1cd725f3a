using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

// The game's event bus. EventListeningBehaviours listen to keys for their lifetime; a trigger reaches every
// live listener of its key, with its argument. A trigger sent with toQueue that finds no listener waits until
// one listens to that key (it is then delivered to it), unless ClearUnAwoken drops the waiting triggers first.
public static class EventManager
{
	class Subscription
	{
		public object Key;
		public Delegate Callback;
		public EventListeningBehaviour Owner;
	}

	class QueuedTrigger
	{
		public object Key;
		public Action<Delegate> Deliver;
	}

	static readonly Dictionary<object, List<Subscription>> subscriptions = new Dictionary<object, List<Subscription>>();
	static readonly List<QueuedTrigger> queued = new List<QueuedTrigger>();
	static readonly HashSet<EventListeningBehaviour> persistentOwners = new HashSet<EventListeningBehaviour>();
	static readonly Dictionary<string, object> keysByName = new Dictionary<string, object>();

	public static void Trigger(EventKey key, bool toQueue = false)
	{
		Send(key, d => ((UnityAction)d)(), toQueue);
	}

	public static void Trigger<T>(EventKey<T> key, T arg, bool toQueue = false)
	{
		Send(key, d => ((UnityAction<T>)d)(arg), toQueue);
	}

	// An action that triggers the key when run (for buttons and callbacks).
	public static UnityAction Action(EventKey key, bool toQueue = false)
	{
		return () => Trigger(key, toQueue);
	}

	public static UnityAction Action<T>(EventKey<T> key, T arg, bool toQueue = false)
	{
		return () => Trigger(key, arg, toQueue);
	}

	// Action for the key of the given name (as the reference data names it); null when no such key exists.
	public static UnityAction ActionByName<T>(string keyName, T arg, bool toQueue = false)
	{
		RuntimeHelpers.RunClassConstructor(typeof(EventKeys).TypeHandle);
		object key;
		keysByName.TryGetValue(keyName, out key);
		var typedKey = key as EventKey<T>;
		return typedKey == null ? null : Action(typedKey, arg, toQueue);
	}

	// Drops the queued triggers that no listener has woken up to.
	public static void ClearUnAwoken()
	{
		queued.Clear();
	}

	// Forgets the listeners of the scene being left; those kept across scenes (DontDestroyOnLoad) stay.
	public static void ClearAllOnSceneLoad()
	{
		foreach (var list in subscriptions.Values)
		{
			list.RemoveAll(s => !persistentOwners.Contains(s.Owner));
		}
		persistentOwners.RemoveWhere(owner => !owner);
	}

	internal static void Register(string name, object key)
	{
		keysByName[name] = key;
	}

	internal static void Subscribe(object key, Delegate callback, EventListeningBehaviour owner)
	{
		List<Subscription> list;
		if (!subscriptions.TryGetValue(key, out list))
		{
			list = new List<Subscription>();
			subscriptions[key] = list;
		}
		var subscription = new Subscription { Key = key, Callback = callback, Owner = owner };
		list.Add(subscription);

		var waiting = queued.FindAll(q => q.Key == key);
		if (waiting.Count == 0) return;
		queued.RemoveAll(q => q.Key == key);
		foreach (var trigger in waiting)
		{
			if (IsLive(subscription)) trigger.Deliver(callback);
		}
	}

	internal static void Unsubscribe(EventListeningBehaviour owner, object key)
	{
		List<Subscription> list;
		if (subscriptions.TryGetValue(key, out list))
		{
			list.RemoveAll(s => s.Owner == owner);
		}
	}

	internal static void UnsubscribeAll(EventListeningBehaviour owner)
	{
		foreach (var list in subscriptions.Values)
		{
			list.RemoveAll(s => s.Owner == owner);
		}
		persistentOwners.Remove(owner);
	}

	internal static void KeepAcrossScenes(EventListeningBehaviour owner)
	{
		persistentOwners.Add(owner);
	}

	static void Send(object key, Action<Delegate> deliver, bool toQueue)
	{
		List<Subscription> list;
		subscriptions.TryGetValue(key, out list);
		if (list != null)
		{
			list.RemoveAll(s => !s.Owner);
		}
		if (list == null || list.Count == 0)
		{
			if (toQueue) queued.Add(new QueuedTrigger { Key = key, Deliver = deliver });
			return;
		}
		// Listeners may subscribe, ignore or be destroyed while the trigger runs: go over a copy and skip the gone.
		foreach (var subscription in list.ToArray())
		{
			if (IsLive(subscription)) deliver(subscription.Callback);
		}
	}

	static bool IsLive(Subscription subscription)
	{
		List<Subscription> list;
		return subscription.Owner && subscriptions.TryGetValue(subscription.Key, out list) && list.Contains(subscription);
	}
}
