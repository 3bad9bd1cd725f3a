using UnityEngine.Events;

// One of the animations played after rewards were shown (BaseController queues the eligible ones).
public interface IPostRewardsAnimation
{
  bool EligibleToShow();
  void Show(UnityAction onComplete);
}
