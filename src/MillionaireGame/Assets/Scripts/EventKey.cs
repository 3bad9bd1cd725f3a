// The name of an event on the EventManager's bus, for events that carry no argument.
// Keys are compared by identity; each also registers under its name for EventManager.ActionByName.
public class EventKey
{
	public EventKey(string name)
	{
		EventManager.Register(name, this);
	}
}

// The name of an event whose triggers carry an argument of type T to the listeners.
public class EventKey<T>
{
	public EventKey(string name)
	{
		EventManager.Register(name, this);
	}
}
