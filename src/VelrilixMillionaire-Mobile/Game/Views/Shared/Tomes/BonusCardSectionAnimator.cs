/*
 * Plays the bonus card section's intro, reveal intro and discard animations through Animator
 * triggers. Each caller's completion callback is stored until the matching public completion
 * method is invoked.
 */
using UnityEngine;
using UnityEngine.Events;

public class BonusCardSectionAnimator : MonoBehaviour {
  [SerializeField] private Animator animator;

  private UnityAction introAnimationOnComplete;
  private UnityAction revealIntroAnimationOnComplete;
  private UnityAction discardAnimationOnComplete;

  private int introTriggerId = Animator.StringToHash("Intro");
  private int revealIntroTriggerId = Animator.StringToHash("RevealIntro");
  private int discardTriggerId = Animator.StringToHash("Discard");

  public void PlayIntroAnimation(UnityAction onComplete) {
    // Each animation keeps one stored callback, so a second call before completion replaces the
    // first.
    introAnimationOnComplete = onComplete;
    animator.SetTrigger(introTriggerId);
  }

  public void PlayRevealIntroAnimation(UnityAction onComplete) {
    revealIntroAnimationOnComplete = onComplete;
    animator.SetTrigger(revealIntroTriggerId);
  }

  public void PlayDiscardAnimation(UnityAction onComplete) {
    discardAnimationOnComplete = onComplete;
    animator.SetTrigger(discardTriggerId);
  }

  public void OnIntroAnimationComplete() {
    // SafeInvoke is used because the callback may never have been set.
    introAnimationOnComplete.SafeInvoke();
  }

  public void OnRevealIntroAnimationComplete() {
    revealIntroAnimationOnComplete.SafeInvoke();
  }

  public void OnDiscardAnimationComplete() {
    discardAnimationOnComplete.SafeInvoke();
  }
}
