/*
 * Sorts events by EndTime. When ascending is false it swaps the two operands, so later end times
 * come first.
 */
using System.Collections.Generic;

public class EventEndTimeComparer : IComparer<IEvent>
{
    bool ascending;

    public EventEndTimeComparer(bool ascending)
    {
        this.ascending = ascending;
    }

    public int Compare(IEvent a, IEvent b)
    {
        if (ascending)
        {
            return a.EndTime.CompareTo(b.EndTime);
        }
        return b.EndTime.CompareTo(a.EndTime);
    }
}
