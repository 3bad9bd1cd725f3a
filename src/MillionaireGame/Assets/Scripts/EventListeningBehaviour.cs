using UnityEngine;
using UnityEngine.Events;

// A behaviour that listens to EventManager keys for as long as it lives: its subscriptions end when it is
// destroyed (or on IgnoreAllEvents / Ignore), and on a scene change unless it is kept with DontDestroyOnLoad().
public class EventListeningBehaviour : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
		IgnoreAllEvents();
	}

	public void Listen(EventKey key, UnityAction action)
	{
		EventManager.Subscribe(key, action, this);
	}

	public void Listen<T>(EventKey<T> key, UnityAction<T> action)
	{
		EventManager.Subscribe(key, action, this);
	}

	public void Ignore(EventKey key)
	{
		EventManager.Unsubscribe(this, key);
	}

	public void IgnoreAllEvents()
	{
		EventManager.UnsubscribeAll(this);
	}

	// Keeps this object, and its subscriptions, across scene loads.
	public void DontDestroyOnLoad()
	{
		DontDestroyOnLoad(gameObject);
		EventManager.KeepAcrossScenes(this);
	}
}
