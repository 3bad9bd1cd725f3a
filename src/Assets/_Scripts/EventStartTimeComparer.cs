/*
 * Sorts events by StartTime. When ascending is false it swaps the two operands, so the
 * latest-starting events come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventStartTimeComparer : IComparer<IEvent>
{
    bool ascending;

    public EventStartTimeComparer(bool ascending)
    {
        this.ascending = ascending;
    }

    public int Compare(IEvent a, IEvent b)
    {
        if (ascending)
        {
            return a.StartTime.CompareTo(b.StartTime);
        }
        return b.StartTime.CompareTo(a.StartTime);
    }
}
