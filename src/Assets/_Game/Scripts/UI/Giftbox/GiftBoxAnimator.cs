/*
 * Fronts a gift box Animator with one method per animation. Each method sets a hashed trigger or
 * peek bool, re-enabling the animator where needed, and pushes card counts into the box label.
 * Drop and open store a close callback, replacing any earlier one. AnimationFinished invokes that
 * callback and plays the open sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class GiftBoxAnimator : MonoBehaviour
{
  public struct CardCountData
  {
    public readonly int Count;
    public readonly bool ShowStar;

    public CardCountData(int count, bool showStar)
    {
      Count = count;
      ShowStar = showStar;
    }
  }

  [SerializeField]
  private Animator boxAnimator;
  [SerializeField]
  private Text cardCountText;
  [SerializeField]
  private GameObject cardStarIcon;
  [SerializeField]
  private GameObject backCardObject;
  [SerializeField]
  private GameObject dustParticleEffect;

  private UnityAction onCloseAction;

  private int dropTriggerId = Animator.StringToHash("DropTrigger");
  private int openTriggerId = Animator.StringToHash("OpenTrigger");
  private int releaseCardTriggerId = Animator.StringToHash("ReleaseCardTrigger");
  private int finishedReleasingCardsTriggerId = Animator.StringToHash("FinishedReleasingCardsTrigger");
  private int peekRightBoolId = Animator.StringToHash("PeekRightBool");
  private int peekLeftBoolId = Animator.StringToHash("PeekLeftBool");

  public void PlayBoxDropAnimation(UnityAction onClose = null)
  {
    // The animator is re-enabled before the trigger, since a disabled Animator would not act on
    // it.
    boxAnimator.enabled = true;
    onCloseAction = onClose;
    boxAnimator.SetTrigger(dropTriggerId);
  }

  public void PlayBoxOpenAnimation(CardCountData cardCount, UnityAction onClose = null)
  {
    boxAnimator.enabled = true;
    onCloseAction = onClose;
    UpdateCardCount(cardCount);
    boxAnimator.SetTrigger(openTriggerId);
  }

  public void PlayCardReleaseAnimation(CardCountData cardCount)
  {
    // The label changes 0.5 seconds after the release trigger, not at once.
    this.Schedule(0.5f, () =>UpdateCardCount(cardCount));
    boxAnimator.SetTrigger(releaseCardTriggerId);
  }

  public void PlayBoxPeekRightAnimation(bool open)
  {
    boxAnimator.enabled = true;
    boxAnimator.SetBool(peekRightBoolId, open);
  }

  public void PlayBoxPeekLeftAnimation(bool open)
  {
    boxAnimator.enabled = true;
    boxAnimator.SetBool(peekLeftBoolId, open);
  }

  public void PlayBoxFinishedReleasingCardsAnimation()
  {
    boxAnimator.SetTrigger(finishedReleasingCardsTriggerId);
  }

  public void SetDustParticleEffect(bool b)
  {
    dustParticleEffect.gameObject.SetActive(b);
  }

  private void AnimationFinished()
  {
    onCloseAction.SafeInvoke();
    SoundManager.PlaySound("Giftbox_Open");
  }

  private void UpdateCardCount(CardCountData cardCountData)
  {
    // The star icon and the number are mutually exclusive.
    cardStarIcon.SetActive(cardCountData.ShowStar);
    cardCountText.gameObject.SetActive(!cardCountData.ShowStar);
    if (!cardCountData.ShowStar)
    {
      // Example: a count of 1 hides the back card behind the label, while a count of 3 shows it.
      backCardObject.SetActive(cardCountData.Count > 1);
      cardCountText.text = cardCountData.Count.ToString();
    }
  }

}
