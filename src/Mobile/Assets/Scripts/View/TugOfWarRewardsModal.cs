/*
 * Shows the end result of a tug-of-war event for the user and their team, and grants both rewards
 * when claimed. Initialize locks the modal against dismissal, fills the team icon, slider, titles,
 * rank and the two reward displays from RewardData, and logs the view. The claim button grants
 * once, then plays a queue of reward animations: user currency, team currency, then every
 * non-currency reward. Only the final Close step makes the modal dismissable and dismisses it.
 */
using Controller;
using Model;
using UnityEngine;
using Utilities;

/// <summary>
/// Modal to show the claiming information for the current Tug-of-war Event.
/// </summary>
public class TugOfWarRewardsModal : GenericModal
{
    [SerializeField]
    UnityEngine.UI.Image teamIcon;

    [SerializeField]
    GameObject particles;

    [SerializeField]
    PrefabInstantiator sliderInstantiator;

    [SerializeField]
    UnityEngine.UI.Text title;

    [SerializeField]
    UnityEngine.UI.Text teamStatusText;

    [SerializeField]
    UnityEngine.UI.Text userRankText;

    [SerializeField]
    ItemAmountDisplay userReward;

    [SerializeField]
    ItemAmountDisplay teamReward;

    [SerializeField]
    JButton claimButton;

    [SerializeField]
    JButton detailsButton;

    TugOfWarBoardInfo.RewardData data;

    TugOfWarSlider slider;

    /// <summary>
    /// Gets a value indicating whether this <see cref="TugOfWarRewardsModal"/> is hidden when other modal showes on top.
    /// </summary>
    /// <value>
    ///   <c>true</c> if hide when other modal shows on top; otherwise, <c>false</c>.
    /// </value>
    public override bool HideWhenOtherModalShowsOnTop
    {
        get { return false; }
    }

    /// <summary>
    /// Sets the action when details button clicked.
    /// </summary>
    /// <value>The action when details button clicked.</value>
    public UnityEngine.Events.UnityAction OnDetailsButton
    {
        // Reads this.data, so it should be assigned after Initialize; the details button is shown
        // only when the data allows leaderboard details.
        set
        {
            this.detailsButton.gameObject.SetActive(this.data.ShowLeaderboardDetails);
            this.detailsButton.SetAction(value);
        }
    }

    /// <summary>
    /// Initialize this component with the specified data.
    /// </summary>
    /// <param name="data">The data required to display.</param>
    public void Initialize(TugOfWarBoardInfo.RewardData data)
    {
        // The player cannot close this modal until OnClaimButton's queue reaches Close.
        this.Dismissability = ModalDismissability.NotDismissable;

        this.data = data;

        this.claimButton.SetAction(this.OnClaimButton);

        this.teamIcon.SetSpriteHideIfNull(data.Event.Icon);

        this.slider = this.sliderInstantiator.Instantiate<TugOfWarSlider>();
        this.slider.Initialize(data.Event);

        // Both the particles and the won or lost wording follow TeamWon.
        this.particles.SetActive(data.TeamWon);
        this.title.text = data.TeamWon
                        ? (string)TranslationStore.Get("tug_of_war_rewards.title_won")
                        : (string)TranslationStore.Get("tug_of_war_rewards.title_lost");
        this.teamStatusText.text = data.TeamWon
                        ? (string)TranslationStore.Get("tug_of_war_rewards.team_won")
                        : (string)TranslationStore.Get("tug_of_war_rewards.team_lost");
        this.userRankText.text = TranslationStore.Format("tug_of_war_rewards.user_rank", data.mailboxMessage.Rank);
        this.userReward.Initialize(this.data.UserReward);
        this.teamReward.Initialize(this.data.TeamReward);

        VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.EventRewardsModal(
            this.data.TeamIndex,
            this.data.UserRank,
            this.data.Event);
    }

    void OnClaimButton()
    {
        // Actions are cleared before granting so later taps on the claim button do nothing while
        // the queue runs.
        this.claimButton.RemoveActions();

        // Grant runs once, before the queue starts; the animations that follow only display
        // amounts and do not grant again.
        GrantedRewards grantedRewards = this.data.Grant(Millionaire.Instance.User);
        ActionQueue showRewardsQueue = new ActionQueue();
        // Each currency reward flies from its own display and is followed by a 0.2 delay; a null
        // team reward is skipped. For example, a currency user reward with an item team reward
        // plays the user animation, the delay, the remaining-rewards view, then Close.
        if (this.data.UserReward.Item.Type == Item.Types.Currency)
        {
            showRewardsQueue.Enqueue(resume => this.AnimateCurrencyRewardClaim(this.data.UserReward.ItemAmount, this.userReward.ItemRectTransform, resume));
            showRewardsQueue.EnqueueDelay(this, 0.2f);
        }

        if (this.data.TeamReward != null && this.data.TeamReward.Item.Type == Item.Types.Currency)
        {
            showRewardsQueue.Enqueue(resume => this.AnimateCurrencyRewardClaim(this.data.TeamReward.ItemAmount, this.teamReward.ItemRectTransform, resume));
            showRewardsQueue.EnqueueDelay(this, 0.2f);
        }

        showRewardsQueue.Enqueue(resume => this.AnimateRemainingRewardClaims(grantedRewards, resume));

        showRewardsQueue.EnqueueImmediateConsuming(this.Close);

        showRewardsQueue.Start();
    }

    void AnimateCurrencyRewardClaim(ItemAmount itemAmount, RectTransform currencyRt, UnityEngine.Events.UnityAction onComplete)
    {
        // Non-currency amounts complete immediately so the queue moves on.
        if (itemAmount.Item.Type != Item.Types.Currency)
        {
            onComplete();
            return;
        }

        EventManager.Trigger(
            EventKeys.ShowObtainRewardsView,
            new View.ObtainRewardsView.Data(
                grantedRewards: new GrantedRewards(new ItemAmounts(itemAmount), null, null),
                onClose: onComplete,
                currencyRectTransform: currencyRt));
    }

    void AnimateRemainingRewardClaims(GrantedRewards grantedRewards, UnityEngine.Events.UnityAction onComplete)
    {
        // Currency was already animated from the reward displays, so only the other granted items
        // are passed on here.
        var remainingRewards = grantedRewards.Without(Item.Types.Currency);

        EventManager.Trigger(EventKeys.ShowObtainRewardsView, new View.ObtainRewardsView.Data(remainingRewards, onComplete));
    }

    void Close()
    {
        // Restores the dismissability that Initialize turned off, before dismissing.
        this.Dismissability = ModalDismissability.Dismissable;
        this.Dismiss();
    }
}
