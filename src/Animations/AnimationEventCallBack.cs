/*
 * Relays Unity animation events carrying an int to whatever subscribes to OnAnimationEvent.
 */
using System;
using UnityEngine;

public class AnimationEventCallBack : MonoBehaviour
{
    public event Action<int> OnAnimationEvent;

    private void AnimationEvent(int value)
    {
        OnAnimationEvent.SafeInvoke(value);
    }
}
