/*
 * Compares objects by one key taken from each through a selector. The constructor is private, so
 * instances come only from Ascending or Descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GenericComparer<T, TProp> : IComparer<T> where TProp : IComparable
{
    Func<T, TProp> getProp;
    bool ascending;

    GenericComparer(Func<T, TProp> getProp, bool ascending)
    {
        this.getProp = getProp;
        this.ascending = ascending;
    }

    public static GenericComparer<T, TProp> Ascending(Func<T, TProp> getProp)
    {
        return new GenericComparer<T, TProp>(getProp, true);
    }

    public static GenericComparer<T, TProp> Descending(Func<T, TProp> getProp)
    {
        return new GenericComparer<T, TProp>(getProp, false);
    }

    public int Compare(T a, T b)
    {
        // For descending order the two arguments are swapped before their keys are taken, which
        // reverses the sign of CompareTo.
        TProp aProp = getProp(ascending ? a : b);
        TProp bProp = getProp(ascending ? b : a);
        return aProp.CompareTo(bProp);
    }
}
