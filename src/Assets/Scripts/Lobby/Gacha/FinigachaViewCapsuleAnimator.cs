/*
 * Plays the capsule's claim animation by firing an Animator trigger, and keeps the completion
 * callback until OnBecomeClaimedComplete is called.
 */
using UnityEngine;
using UnityEngine.Events;

using Model;

public class FinigachaViewCapsuleAnimator : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private UnityEngine.Events.UnityAction onBecomeClaimedComplete;

    private int becomeClaimedTriggerId = Animator.StringToHash("BecomeClaimedTrigger");

    public void BecomeClaimed(UnityAction onComplete)
    {
        onBecomeClaimedComplete = onComplete;
        animator.SetTrigger(becomeClaimedTriggerId);
    }

    /// <summary>
    /// Nothing in this class calls this; whoever calls it marks the end of the claim animation.
    /// </summary>
    public void OnBecomeClaimedComplete()
    {
        onBecomeClaimedComplete.SafeInvoke();
    }
}
