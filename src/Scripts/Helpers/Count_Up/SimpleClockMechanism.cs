using System;
using UnityEngine;

/// <summary>
/// Base class for a ticking clock that can set tick-times based on remaining times.
/// 
/// How this works:
/// - OnTick() is always called, even during downtime. This helps update the UI.
/// 
/// - When Tick() is called, this class will decide whether to stop the ticking
///   mechanism or not.  If ticking is allowed, OnTick() is then called.
/// </summary>
public class SimpleClockMechanism : MonoBehaviour
{
    private const float UPDATE_INTERVAL = 1.0F;		// How frequently the clock ticks, in seconds
    protected bool Ticking { get; private set; }

    private Func<TimeSpan> getTimeRemaining;
    private Func<bool> shouldStopTicking;
    private TimeSpan currentlyDisplayedTime;

    /// <summary>
    /// Initializes the clock.  getTimeRemaining() will be called to determine how many seconds
    /// until the next tick.
    /// 
    /// shouldStopTicking() will be called to determine whether or not to stop ticking entirely.
    /// this will be checked before OnTick.
    /// </summary>
    public void Initialize(Func<TimeSpan> getTimeRemaining, Func<bool> shouldStopTicking = null)
    {
        this.getTimeRemaining = getTimeRemaining;
        Ticking = false;

        this.shouldStopTicking = shouldStopTicking;
    }

    public void StartTicking()
    {
        // Cancel any earlier repeat first, so calling StartTicking twice never leaves two timers
        // running.
        StopTicking();
        // The first tick fires at once (delay 0), then every UPDATE_INTERVAL seconds. Tick is
        // found by name, so renaming it stops the clock.
        InvokeRepeating("Tick", 0F, UPDATE_INTERVAL);
        Ticking = true;
    }

    public void StopTicking()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component, including
        // any a subclass started.
        CancelInvoke();
        Ticking = false;
    }

    /// <summary>
    /// Called when the clock needs to tick.
    /// </summary>
    public void Tick()
    {
        // The stop check runs before the time is read, so the tick that stops the clock never
        // reaches OnTick.
        if (shouldStopTicking != null && shouldStopTicking())
        {
            StopTicking();
            return;
        }

        // Without Initialize, getTimeRemaining is null and ticks do nothing beyond the stop check.
        if (getTimeRemaining != null)
        {
            TimeSpan timeRemaining = getTimeRemaining();
            // Clamp overdue times, so -3s is shown as 0.
            if (timeRemaining < TimeSpan.Zero)
            {
                timeRemaining = TimeSpan.Zero;
            }
            OnTick(timeRemaining);
        }
    }

    /// <summary>
    /// When we hit tick time.  This will always be called, even during downtime.
    /// </summary>
    /// <param name="remainingTime">TimeSpan until we hit next tick.  Never negative.</param>
    protected virtual void OnTick(TimeSpan remainingTime) { }
}
