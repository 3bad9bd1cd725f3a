/*
 * Shows a popup for a legendary expert that tracks how many of the other experts from the same
 * unlock stage the player owns. PlayAnimation computes the owned counts before and after the new
 * rewards, shows the starting fraction and fires the popup animator trigger. If no reward entry
 * counts as a newly earned expert of that stage, it hides itself and calls the completion callback
 * at once. TweenOwnedStageExperts and AnimationComplete later run the count tween and the stored
 * callback, using the counts saved in fields.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View {
  public class LegendaryExpertNotification : MonoBehaviour {
    private int legendaryExpertNotificationTrigger = Animator.StringToHash("NotificationPopupTrigger");
    [SerializeField] private Text progressText;
    [SerializeField] private Text titleText;
    [SerializeField] private PrefabInstantiator expertInstantiator;
    [SerializeField] private Animator animator;
    private UnityEngine.Events.UnityAction onAnimationComplete;
    private int newNumOwnedStageExperts;
    private int oldNumOwnedStageExperts;
    private int totalStageExperts;

    public void PlayAnimation(Expert legendaryExpert, List<ItemAmount> newlyEarnedExpertItemAmounts, UnityEngine.Events.UnityAction onComplete) {
      onAnimationComplete = onComplete;
      titleText.text = legendaryExpert.UnlockStage.Name;

      // Other experts that share the legendary expert's unlock stage; their count is the
      // denominator of the progress fraction.
      List<Expert> expertsToUnlock = ExpertStore.All(expert =>
          expert.UnlockStageReference == legendaryExpert.UnlockStageReference
          && expert.Reference != legendaryExpert.Reference);

      totalStageExperts = expertsToUnlock.Count;

      List<Expert> ownedExpertsNotIncludingCurrentExpert = expertsToUnlock.FindAll(expert => PlayerExpertStore.IsExpertOwned(expert.Reference));
      int ownedStageExpertsIncludingCurrentlyNewExpert = ownedExpertsNotIncludingCurrentExpert.Count;

      // An entry counts as newly earned only if it is an expert of the same stage, that player
      // expert is at minimum level, and the held quantity minus the earned amount is negative.
      int newlyEarnedStageExpertsOfSameStage = newlyEarnedExpertItemAmounts.FindAll(
          expertItemAmount => ExpertStore.Get(expertItemAmount.ItemReference).UnlockStageReference == legendaryExpert.UnlockStageReference
          && PlayerExpertStore.Get(expertItemAmount.ItemReference).IsMinLevel
          && PlayerItemStore.GetQuantity(expertItemAmount.ItemReference) - (long)(expertItemAmount.Amount) < 0).Count;

      if (newlyEarnedStageExpertsOfSameStage == 0) {
        gameObject.SetActive(false);
        onAnimationComplete.SafeInvoke();
        return;
      }

      gameObject.SetActive(true);
      // Example: 5 other stage experts, 3 owned now and 2 newly earned give a starting text of 1/5
      // that later tweens to 3/5.
      oldNumOwnedStageExperts = ownedStageExpertsIncludingCurrentlyNewExpert - newlyEarnedStageExpertsOfSameStage;
      newNumOwnedStageExperts = ownedStageExpertsIncludingCurrentlyNewExpert;

      InstantiateExpertIcon(legendaryExpert);
      progressText.text = TextFormatter.Fraction(oldNumOwnedStageExperts, totalStageExperts);
      animator.SetTrigger(legendaryExpertNotificationTrigger);
    }

    /// <summary>
    /// Counts from the old to the new owned number over 0.6 seconds while the text grows to 1.07
    /// scale, formatting each step as a fraction of the stage total.
    /// </summary>
    public void TweenOwnedStageExperts() {
      ActionQueue actionQueue = new ActionQueue();
      LeanTweenHelper.GrowAndTweenText(progressText.gameObject, progressText,
          oldNumOwnedStageExperts, newNumOwnedStageExperts, Vector3.one * 1.07f, 0.6f, val => TextFormatter.Fraction((int)val, totalStageExperts));
    }

    public void AnimationComplete() {
      onAnimationComplete.SafeInvoke();
    }

    private void InstantiateExpertIcon(Expert expert) {
      expertInstantiator.DestroyObject();
      ExpertMenuItem expertMenuItem = expertInstantiator.Instantiate<ExpertMenuItem>();
      expertMenuItem.Initialize(0, expert, 1, null, new ExpertMenuItem.ExpertOptionsData(false, true, false,
          false, false, true, true, false));
    }
  }
}
