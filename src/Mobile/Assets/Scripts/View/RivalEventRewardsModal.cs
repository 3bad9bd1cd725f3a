/*
 * Shows the result of a finished rivalry between the player and one opponent and lets the player
 * collect what it earned. Initialize reads the outcome from the ActiveRivalry in Data, fills
 * avatars, scores, gloves and titles, and chooses between a claim button for a win or tie and a
 * continue button for a loss. Both buttons call the Data's grant function once and end by
 * dismissing with Data.OnClose. The claim path first plays the obtain-rewards view and waits
 * TIME_TO_CLOSE_AFTER_CLAIM before dismissing.
 */
using System;
using System.Collections.Generic;
using Controller;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class RivalEventRewardsModal : GenericModal
{
    /// <summary>
    /// Delay passed to Schedule between the obtain-rewards view closing and this modal dismissing
    /// itself.
    /// </summary>
    const float TIME_TO_CLOSE_AFTER_CLAIM = 0.55f;

    [SerializeField]
    PrefabInstantiator userAvatarContainer;
    [SerializeField]
    PrefabInstantiator opponentAvatarContainer;
    [SerializeField]
    PrefabInstantiator glovesIconContainer;

    [SerializeField]
    ItemAmountDisplay rewardDisplay;
    [SerializeField]
    ItemAmountDisplay userScore;
    [SerializeField]
    ItemAmountDisplay opponentScore;

    [SerializeField]
    TweenAnimator tweenAnimator;
    [SerializeField]
    JButton claimButton;
    [SerializeField]
    JButton continueButton;
    [SerializeField]
    Text title;
    [SerializeField]
    Text rewardTitle;
    [SerializeField]
    Text opponentName;

    [SerializeField]
    GameObject rewardsContainer;
    [SerializeField]
    GameObject lossNoRewardsContainer;

    [Header("Top Section")]
    [SerializeField]
    List<Image> topSectionPlayerGloves;
    [SerializeField]
    List<Image> topSectionRivalGloves;
    [SerializeField]
    GameObject topSectionWinContainer;
    [SerializeField]
    GameObject topSectionLossContainer;
    [SerializeField]
    GameObject topSectionTieContainer;
    [SerializeField]
    Sprite blueGlove;
    [SerializeField]
    Sprite redGlove;

    Data data;

    /// <summary>
    /// Everything the caller supplies to show the modal; the grant function both grants and updates
    /// the event state, and it is invoked by whichever button the player presses.
    /// </summary>
    public struct Data
    {
        public readonly ActiveRivalry ActiveRivalry;
        public readonly Func<GrantedRewards> GrantRewardIfApplicableAndUpdateEventState;
        public readonly UnityAction OnClose;

        public Data(ActiveRivalry activeRivalry, Func<GrantedRewards> grantRewardIfApplicableAndUpdateEventState, UnityAction onClose)
        {
            ActiveRivalry = activeRivalry;
            GrantRewardIfApplicableAndUpdateEventState = grantRewardIfApplicableAndUpdateEventState;
            OnClose = onClose;
        }
    }

    public void Initialize(Data data)
    {
        this.data = data;

        // The outcome drives nearly every branch below: the reward shown, the top-section
        // container, which button is visible, and both titles.
        ActiveRivalry.Outcome resultOutcome = data.ActiveRivalry.GetOutcome();
        ItemAmountWithData itemAmountWithData = RivalEventHelper.ProcessRewardBasedOnOutcome(data.ActiveRivalry.GeneratedBounty.Reward, resultOutcome);

        RivalEventViewUtilities.SetUpPlayerAvatar(userAvatarContainer);
        RivalEventViewUtilities.SetUpOpponentAvatar(opponentAvatarContainer, opponentName, data.ActiveRivalry);

        var glovesIcon = glovesIconContainer.Instantiate<RivalEventGlovesIcon>();
        glovesIcon.Initialize(
            data.ActiveRivalry.TeamColor,
            data.ActiveRivalry.PlayerScore,
            data.ActiveRivalry.RivalOpponentData.CurrentScore);

        InitializeTopSection(resultOutcome, data.ActiveRivalry.TeamColor);

        // Scores are displayed as soft-currency item amounts and are cast to int to build the
        // ItemAmount.
        userScore.Initialize(new Model.ItemAmount("soft_currency", (int)data.ActiveRivalry.PlayerScore));
        opponentScore.Initialize(new Model.ItemAmount("soft_currency", (int)data.ActiveRivalry.RivalOpponentData.CurrentScore));

        bool isLoss = resultOutcome == ActiveRivalry.Outcome.PlayerLost;

        // Re-enabled here because AnimateHideClaimButton turns it off during a claim, so a reused
        // modal would otherwise start with an unresponsive button.
        claimButton.Interactable = true;
        // On a loss, only the continue button and the no-rewards container show; on a win or tie,
        // only the claim button and the reward container show.
        claimButton.gameObject.SetActive(!isLoss);
        continueButton.gameObject.SetActive(isLoss);

        rewardsContainer.SetActive(!isLoss);
        lossNoRewardsContainer.SetActive(isLoss);

        if (!isLoss)
        {
            rewardDisplay.Initialize(itemAmountWithData);
            rewardTitle.text = resultOutcome == ActiveRivalry.Outcome.Tie
                ? (string)TranslationStore.Get("rivals_event.rewards_modal.reward_title.tie")
                : (string)TranslationStore.Get("rivals_event.rewards_modal.reward_title.win");
        }

        // Falls back to an empty title for any outcome other than tie, win or loss.
        title.text = resultOutcome == ActiveRivalry.Outcome.Tie
            ? TranslationStore.Get("rivals_event.rewards_modal.title.tie")
            : resultOutcome == ActiveRivalry.Outcome.PlayerWon
                ? TranslationStore.Get("rivals_event.rewards_modal.title.win")
                : resultOutcome == ActiveRivalry.Outcome.PlayerLost
                    ? TranslationStore.Get("rivals_event.rewards_modal.title.loss")
                    : string.Empty;

        // The loss path still calls the grant function so the event state is updated, but it
        // ignores the returned rewards and dismisses at once.
        this.continueButton.SetAction(() =>
        {
            this.data.GrantRewardIfApplicableAndUpdateEventState();
            this.Dismiss(this.data.OnClose);
        });

        claimButton.SetAction(() => this.ClaimReward(data.GrantRewardIfApplicableAndUpdateEventState));
    }

    /// <summary>
    /// Hides the claim button, then invokes grantRewards and hands the result to the obtain-rewards
    /// view, with rewardDisplay's rect transform as the currency target. When that view closes,
    /// AfterAnimateClaim schedules the dismissal.
    /// </summary>
    void ClaimReward(Func<GrantedRewards> grantRewards)
    {
        AnimateHideClaimButton();

        EventManager.Trigger(
            EventKeys.ShowObtainRewardsView, new View.ObtainRewardsView.Data(
                grantRewards.Invoke(),
                onClose: AfterAnimateClaim,
                currencyRectTransform: rewardDisplay.ItemRectTransform));
    }

    void AfterAnimateClaim()
    {
        this.Schedule(TIME_TO_CLOSE_AFTER_CLAIM, () => Dismiss(this.data.OnClose));
    }

    void AnimateHideClaimButton()
    {
        // Disabled before the hide tween so a second tap during the animation cannot grant again;
        // the object is deactivated only when the tween's completion callback runs.
        this.claimButton.Interactable = false;
        this.tweenAnimator.PlayAnimationByName("hide_claim_button", null, null, () =>
        {
            this.claimButton.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Turns all three result containers off and then turns on only the one for the outcome, so an
    /// unlisted outcome leaves none shown. Player gloves take the player's team colour and rival
    /// gloves take the other colour; for a colour other than red or blue, both sprites stay null.
    /// </summary>
    private void InitializeTopSection(ActiveRivalry.Outcome outcome, RivalEventHelper.TeamColor playerTeamColor)
    {
        topSectionWinContainer.SetActive(false);
        topSectionLossContainer.SetActive(false);
        topSectionTieContainer.SetActive(false);
        switch (outcome)
        {
            case ActiveRivalry.Outcome.PlayerWon:
                topSectionWinContainer.SetActive(true);
                break;
            case ActiveRivalry.Outcome.PlayerLost:
                topSectionLossContainer.SetActive(true);
                break;
            case ActiveRivalry.Outcome.Tie:
                topSectionTieContainer.SetActive(true);
                break;
            default:
                break;
        }

        Sprite playerGloveSprite = null;
        Sprite rivalGloveSprite = null;
        switch (playerTeamColor)
        {
            case RivalEventHelper.TeamColor.Red:
                playerGloveSprite = redGlove;
                rivalGloveSprite = blueGlove;
                break;
            case RivalEventHelper.TeamColor.Blue:
                playerGloveSprite = blueGlove;
                rivalGloveSprite = redGlove;
                break;
        }

        topSectionPlayerGloves.ForEach(glove => glove.sprite = playerGloveSprite);
        topSectionRivalGloves.ForEach(glove => glove.sprite = rivalGloveSprite);
    }
}
