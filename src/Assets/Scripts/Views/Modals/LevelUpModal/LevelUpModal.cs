/*
 * Celebrates a level-up by showing a hard-currency reward and the next stage to unlock, with an
 * optional rewarded ad that doubles the shown reward. The reward amount comes from settings and is
 * the shared state between the ad path and the continue path. Watching the ad grants the current
 * amount at once and doubles the displayed figure. Pressing any continue button hides the ad
 * buttons, disables further presses and flies the gem amount to the top bar before dismissing.
 */
using Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using View;

public class LevelUpModal : GenericModal
{
  [SerializeField] private SpriteDictionary stageSpriteDictionary;
  [SerializeField] private ABTestSpecificBehaviour abTestVisualToggle;
  [SerializeField] private PrefabInstantiator[] watchAdButtonsInstantiators;

  [SerializeField] private JButton[] continueButtons;
  [SerializeField] private TextMeshProUGUI userLevelText;

  [Header("Reward Section")]
  [SerializeField] private RectTransform[] gemIcons;
  [SerializeField] private Text[] gemRewardAmountText;

  [Header("Unlock Section")]
  [SerializeField] private Text unlockInfoText;
  [SerializeField] private Text unlockStageText;
  [SerializeField] private Image unlockStageImage;
  [SerializeField] private GameObject unlockPanelGlow;

  private int gemRewardAmount;
  /// <summary>
  /// Held so the dismissal paths in AnimateGem, including the flying-icon completion callback, can
  /// hand OnClose back to the caller.
  /// </summary>
  private UnityEngine.Events.UnityAction onCloseCallback;

  public struct Data
  {
    public readonly UnityEngine.Events.UnityAction OnClose;
    public readonly int Level;

    public Data(UnityEngine.Events.UnityAction onClose, int level)
    {
      OnClose = onClose;
      Level = level;
    }
  }

  public void Initialize(Data data)
  {
    gemRewardAmount = SettingsStore.GetInt("level_up_reward_hard_currency");
    onCloseCallback = data.OnClose;

    foreach (var button in continueButtons)
    {
      button.SetAction(AnimateRewards);
    }

    // Ad buttons are created only when a rewarded ad is ready; otherwise their containers are
    // hidden.
    if (Ads.RewardedAdIsReady)
    {
      foreach (var watchAdButtonsInstantiator in watchAdButtonsInstantiators)
      {
        watchAdButtonsInstantiator.Instantiate<RewardedAdButton>().Initialize("level_up", "pop-up", OnRewardedAdViewed);
      }
    }
    else
    {
      HideAllRewardedAdButtons();
    }

    userLevelText.text = data.Level.ToString();

    UpdateUI(data.Level);

    abTestVisualToggle.Reload();
  }

  private void AnimateRewards()
  {
    HideAllRewardedAdButtons();
    foreach (var button in continueButtons)
    {
      // Clearing the actions stops repeated taps from starting the gem animation more than once.
      button.RemoveActions();
    }

    AnimateGem();
  }

  void OnRewardedAdViewed()
  {
    var transactionData = new TransactionData("ads_rewarded_receive", "level_up");
    transactionData.Data.SetLocation("pop-up");
    // The ad grants the current amount immediately, then doubles the figure. For example, with a
    // setting of 10 the ad grants 10 now and the text changes to 20.
    Millionaire.Instance.User.UnsafeGrant("hard_currency", transactionData, gemRewardAmount);
    gemRewardAmount *= 2;

    foreach (var gemRewardText in gemRewardAmountText)
    {
      gemRewardText.text = gemRewardAmount.ToString();
    }

    // Ad buttons are hidden after one view, so the doubling happens only once.
    HideAllRewardedAdButtons();
  }

  void HideAllRewardedAdButtons()
  {
    foreach (var instantiator in watchAdButtonsInstantiators)
    {
      instantiator.gameObject.SetActive(false);
    }
  }

  private void UpdateUI(int level)
  {
    foreach (var gemRewardText in gemRewardAmountText)
    {
      gemRewardText.text = gemRewardAmount.ToString();
    }

    // The next stage is found relative to the previous level, so a stage that unlocks exactly at
    // the new level is still returned and shown as unlocked. When none is found, default texts are
    // shown and the stage image is left unchanged.
    var unlockStage = StageStore.GetNextUnlockedStage(level - 1);

    if (unlockStage == null)
    {
      unlockInfoText.text = TranslationStore.Get("level_up_unlock.stage_default_title");
      unlockStageText.text = TranslationStore.Get("level_up_unlock.stage_default_description");
      return;
    }

    unlockStageText.text = unlockStage.Name;
    unlockStageImage.sprite = stageSpriteDictionary.Get(unlockStage.Reference);

    if (unlockStage.UnlockLevel == level)
    {
      unlockInfoText.text = TranslationStore.Get("level_up_unlock.stage_unlocked");
      unlockPanelGlow.SetActive(true);
    }
    else if (unlockStage.UnlockLevel == level + 1)
    {
      unlockInfoText.text = TranslationStore.Get("level_up_unlock.stage_next_level");
    }
    else
    {
      // For example, at level 5 with a stage unlocking at 7, the formatted text names level 7.
      // Unlocking at 6 uses the next-level text, and unlocking at 5 uses the unlocked text with
      // the glow.
      unlockInfoText.text = TranslationStore.Format("level_up_unlock.stage_specific_level", unlockStage.UnlockLevel);
    }
  }

  private void AnimateGem()
  {
    // A zero or negative reward skips the animation and dismisses straight away.
    if (gemRewardAmount <= 0)
    {
      Dismiss(onCloseCallback);
      return;
    }

    foreach (var gemIcon in gemIcons)
    {
      // Only gem icons visible in the hierarchy launch flying icons, and each launch dismisses the
      // modal on completion.
      if (gemIcon.gameObject.activeInHierarchy)
      {
        TopBar.ChangeValuesWithFlyingIcons("hard_currency", gemRewardAmount, "level_up_modal", gemIcon, () => Dismiss(onCloseCallback));
      }
    }
  }
}
