using System.Collections.Generic;
using Game;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

// The money ladder of a PvP game between questions, driven by PvPProgressController: one PvPProgressViewTier per
// tier (the player's tier blinks, the ones passed are greyed), the amount the player has banked, the opponent
// while still in the game, the milestone maker power-up, the result of the versus phase and the tap to continue.
public class PvPProgressView : MonoBehaviour
{
    [SerializeField] private MultiPrefabInstantiator tierInstantiator;
    [SerializeField] private Text bankedCashText;
    [SerializeField] private GameObject opponentContainer;
    [SerializeField] private Text opponentNameText;
    [SerializeField] private List<View.PowerUpButton> powerUpButtons = new List<View.PowerUpButton>();
    [SerializeField] private JButton tapToContinueButton;
    [SerializeField] private GameObject phaseResultPanel;
    [SerializeField] private PrefabInstantiator phaseResultRewardInstantiator;
    [SerializeField] private JButton phaseResultCloseButton;

    private List<QuestionTierInfo> tierInfos;
    private BasePvPMode mode;
    private List<PvPProgressViewTier> tiers = new List<PvPProgressViewTier>();

    public void Initialize(List<QuestionTierInfo> tierInfos, BasePvPMode mode, GameOpponentData opponentData, PowerUpTracker powerUpTracker)
    {
        this.tierInfos = tierInfos;
        this.mode = mode;

        tierInstantiator.DestroyAllObjects();
        tiers.Clear();
        for (int i = 0; i < tierInfos.Count; i++)
        {
            var tier = tierInstantiator.InstantiateOneOfMany<PvPProgressViewTier>();
            tier.Initialize(tierInfos[i], mode.ApplicableCollectionEvent, mode.Stage.Reference, IsTopTier(i), tierInfos[i].GetMilestoneIndex(tierInfos));
            tiers.Add(tier);
        }

        opponentContainer.SetActive(true);
        bankedCashText.text = TextFormatter.Cash(0);
        powerUpButtons.ForEach(button => button.Initialize(Millionaire.Instance.User, powerUpTracker));
        tapToContinueButton.gameObject.SetActive(false);
        phaseResultPanel.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // the name the matchmaking gave, fetched after Initialize
        opponentNameText.text = mode.OpponentData.Name;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void RefreshPowerupButtons(GrantedRewards grantedRewards = null)
    {
        powerUpButtons.ForEach(button => button.UpdateQuantityAndEnabled(Millionaire.Instance.User, false, false));
    }

    public void OnPowerupUsed(PowerUp powerUp)
    {
        foreach (View.PowerUpButton button in powerUpButtons)
        {
            button.UpdateQuantityAndEnabled(Millionaire.Instance.User, button.PowerUp.Reference == powerUp.Reference, false);
        }
    }

    // The milestone maker made this tier safe.
    public void PlayMilestoneAnimation(int tierIndex)
    {
        tiers[tierIndex].PlayMilestoneAnimation(true);
    }

    public void ResetAnimations(int activeQuestionIndex)
    {
        tiers.ForEach(tier => tier.DisableCurrentTierBlinking());
        tapToContinueButton.gameObject.SetActive(false);
        phaseResultPanel.SetActive(false);
    }

    public void ShowPrevQuestionResultBothCorrect(UnityAction onComplete)
    {
        onComplete();
    }

    public void ShowPrevQuestionResultBothWrong(UnityAction onComplete)
    {
        opponentContainer.SetActive(false);
        onComplete();
    }

    public void ShowPrevQuestionResultOpponentLostPvP(UnityAction onComplete)
    {
        opponentContainer.SetActive(false);
        onComplete();
    }

    public void ShowPrevQuestionResultPlayerLostPvP(int activeQuestionIndex, int safeTierIndex, UnityAction onComplete)
    {
        ShowBanked(safeTierIndex);
        onComplete();
    }

    public void ShowPrevQuestionResultPlayerClimbProgress(UnityAction onComplete)
    {
        onComplete();
    }

    public void ShowPrevQuestionResultPlayerLostClimb(int safeTierIndex, int activeQuestionIndex, UnityAction onComplete)
    {
        ShowBanked(safeTierIndex);
        onComplete();
    }

    public void ShowPrevQuestionResultWalkAway(int activeQuestionIndex, UnityAction onComplete)
    {
        ShowBanked(activeQuestionIndex - 1);
        onComplete();
    }

    // toIndex: the tier the player now stands on (the next question, or where the game left them).
    public void UpdateForNewTurn(int toIndex, int safeTierIndex, bool progressesToNextQuestion, bool gameOver, int milestoneMakerMaxUseIndex,
                                 bool milestoneMakerActive, UnityAction onComplete)
    {
        for (int i = 0; i < tiers.Count; i++)
        {
            bool justClaimed = progressesToNextQuestion && i == toIndex - 1;
            tiers[i].UpdateTier(!gameOver && i == toIndex, i < toIndex, justClaimed, tiers.Count - 1 - i);
        }
        if (!gameOver)
        {
            ShowBanked(System.Math.Min(safeTierIndex, toIndex - 1));
        }
        foreach (View.PowerUpButton button in powerUpButtons)
        {
            button.gameObject.SetActive(milestoneMakerActive);
        }
        onComplete();
    }

    // The mode has set the climb phase's safe tiers and gift boxes on the tier infos.
    public void UpdateTiersAfterPhaseChange(int lastCorrectlyAnsweredQuestionIndex)
    {
        for (int i = 0; i < tiers.Count; i++)
        {
            tiers[i].RedrawTier(IsTopTier(i));
        }
    }

    public void ShowPvPPhaseResult(BasePvPMode.MatchResult result, string giftBoxReward, UnityAction onClose)
    {
        phaseResultRewardInstantiator.DestroyObject();
        if (!string.IsNullOrEmpty(giftBoxReward))
        {
            phaseResultRewardInstantiator.Instantiate<Box>().Initialize(giftBoxReward, mode.Stage.Reference);
        }
        phaseResultPanel.SetActive(true);
        phaseResultCloseButton.SetAction(() => {
            phaseResultPanel.SetActive(false);
            onClose();
        });
    }

    public void EnableTapToContinue(UnityAction onComplete)
    {
        tapToContinueButton.gameObject.SetActive(true);
        tapToContinueButton.SetAction(() => {
            tapToContinueButton.gameObject.SetActive(false);
            onComplete();
        });
    }

    private bool IsTopTier(int tierIndex)
    {
        return tierIndex == tierInfos.Count - 1;
    }

    // The cash the player keeps if the game ends now: that of the tier given (a tier passed), none below the first.
    private void ShowBanked(int tierIndex)
    {
        bankedCashText.text = TextFormatter.Cash(tierIndex < 0 ? 0 : tierInfos[tierIndex].CashAmount);
    }
}
