/*
 * Drives the giftbox upgrade modal's animation. Initialize stores both giftbox animators and hides
 * the upgrade box. StartAnimations waits half a second, shows the box and fires the DropAndSlide
 * trigger. The other public methods act on those stored animators and callback, so Initialize must
 * come first. AnimationComplete invokes the onClose passed to StartAnimations.
 */
using UnityEngine;

public class GiftboxUpgradeModalAnimator : MonoBehaviour {
  [SerializeField] private Animator contentAnimator;
  private GiftBoxAnimator curGiftboxAnimator;
  private GiftBoxAnimator upgradeGiftboxAnimator;
  private UnityEngine.Events.UnityAction onClose;
  /// <summary>
  /// Trigger names are hashed once per instance, so SetTrigger calls skip string lookups.
  /// </summary>
  private int dropAndSlideTriggerId = Animator.StringToHash("DropAndSlide");
  private int arrowFloatTriggerId = Animator.StringToHash("ArrowFloat");

  public void Initialize(GiftBoxAnimator curGiftboxAnimator, GiftBoxAnimator upgradeGiftboxAnimator) {
    this.curGiftboxAnimator = curGiftboxAnimator;
    this.upgradeGiftboxAnimator = upgradeGiftboxAnimator;
    this.upgradeGiftboxAnimator.gameObject.SetActive(false);
  }

  public void StartArrowFloatAnimation() {
    contentAnimator.SetTrigger(arrowFloatTriggerId);
  }

  public void StartAnimations(UnityEngine.Events.UnityAction onClose) {
    this.onClose = onClose;
    this.Schedule(0.5f, () => {
      upgradeGiftboxAnimator.gameObject.SetActive(true);
      contentAnimator.SetTrigger(dropAndSlideTriggerId);
    });
  }

  public void TurnOnDustParticleEffectForDroppingGiftbox() {
    upgradeGiftboxAnimator.SetDustParticleEffect(true);
  }

  public void PeekGiftboxes() {
    curGiftboxAnimator.PlayBoxPeekLeftAnimation(true);
    upgradeGiftboxAnimator.PlayBoxPeekLeftAnimation(true);

  }

  public void AnimationComplete() {
    onClose.SafeInvoke();
  }
}
