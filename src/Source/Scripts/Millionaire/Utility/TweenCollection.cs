/*
 * Groups LeanTween ids so that delay, easing and cancellation apply to all of them at once, and
 * fires one callback once the completion count reaches the list's size. The setters return the
 * same collection for chaining. SetOnComplete or AddOnComplete must be called after the tweens are
 * added, because only the tweens present at that moment get the completion hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class TweenCollection : List<RunningTween>
{
    public TweenCollection AddDelay(float delay)
    {
        foreach (RunningTween tween in this)
        {
            // Adds to each tween's existing delay rather than replacing it; for example, 0.5 plus
            // 0.2 gives 0.7.
            tween.AssociatedTween.setDelay(tween.AssociatedTween.delay + delay);
        }

        return this;
    }

    public TweenCollection SetDelay(float delay)
    {
        foreach (RunningTween tween in this)
        {
            tween.AssociatedTween.setDelay(delay);
        }

        return this;
    }

    public TweenCollection SetEase(LeanTweenType ease)
    {
        for (int i = 0; i < Count; i++)
        {
            this[i].AssociatedTween.setEase(ease);
        }

        return this;
    }

    public void Cancel(bool callOnComplete = false)
    {
        foreach (RunningTween tween in this)
        {
            LeanTween.cancel(tween.Id, callOnComplete);
        }

        // Resets the counter so a reused collection starts counting from zero.
        completedTweenCount = 0;
        Clear();
    }

    public void Add(LTDescr tween)
    {
        Add(new RunningTween(tween.id));
    }

    public void Add(int id)
    {
        Add(new RunningTween(id));
    }

    public TweenCollection SetOnComplete(UnityAction onComplete)
    {
        this.onComplete = onComplete;

        for (int i = 0; i < Count; i++)
        {
            // This replaces any completion handler already set on each tween.
            this[i].AssociatedTween.setOnComplete(OnTweenComplete);
        }

        return this;
    }

    public TweenCollection AddOnComplete(UnityAction onComplete)
    {
        this.onComplete = onComplete;

        for (int i = 0; i < Count; i++)
        {
            // The handler is captured per tween, so it still runs before the completion is
            // counted.
            Action originalOnComplete = this[i].AssociatedTween.onComplete;
            this[i].AssociatedTween.setOnComplete(() =>
            {
                originalOnComplete.SafeInvoke();
                OnTweenComplete();
            });
        }

        return this;
    }

    private void OnTweenComplete()
    {
        ++completedTweenCount;

        // Count is read when each completion arrives. With three tweens, the callback fires on the
        // third completion and then the counter resets.
        if (completedTweenCount >= Count)
        {
            completedTweenCount = 0;
            onComplete.SafeInvoke();
        }
    }

    private UnityAction onComplete;

    private int completedTweenCount;
}
