/*
 * Carries an event name, source and event data for a logged transaction; data defaults to a new
 * EventData, and Clone builds a new instance from clones of all three.
 */
using System;

public class TransactionData : ICloneable
{
    public TransactionData(string eventName, string source, EventData data = null)
    {
        EventName = eventName;
        Source = source;
        Data = data ?? new EventData();
    }

    public string EventName { get; private set; }
    public string Source { get; private set; }
    public EventData Data { get; set; }

    public void UpdateEventName(string eventName)
    {
        EventName = eventName;
    }

    public object Clone()
    {
        return new TransactionData((string)EventName.Clone(), (string)Source.Clone(), (EventData)Data.Clone());
    }
}
