/*
 * Shows a tug-of-war event as two tabs: a user leaderboard and a list of reward tiers. Initialize
 * fills the reward rows from the board tiers, instantiates the user list and pulls the first
 * scores. It then listens for leaderboard and versus-board updates. Each score update refreshes
 * the user list and highlights the reward row that matches the local user's rank.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using View;

public class TugOfWarEventPanel : EventListeningBehaviour, IEventPanel
{
	private enum Tabs
	{
		Users,
		Rewards
	}

	[SerializeField] private ScrollList rewardList;
	[SerializeField] private PrefabInstantiator userSection;
	[SerializeField] private GameObject rewardSection;
	[SerializeField] private EventListeningBehaviour eventListener;
	[SerializeField] private TabButton userTabButton;
	[SerializeField] private TabButton rewardTabButton;

	private CollectionEvent evnt;
	/// <summary>
	/// The tier data is kept so each score update can pass it to the user list.
	/// </summary>
	private System.Collections.Generic.List<TugOfWarBoardInfo.RewardTierData> rewardTierData;
	private TugOfWarUserList userList;

	public void Initialize(IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityEngine.Events.UnityAction onIntroComplete)
	{
		this.evnt = evnt as CollectionEvent;
		rewardTierData = this.evnt.TugOfWarBoards.GetRewardTierData();
		rewardList.AddItemsAndInit<TugOfWarRewardEntry, TugOfWarBoardInfo.RewardTierData>(rewardTierData,
		setupItemAction: (item, data, index) =>
		{
			item.Initialize(data);
		});

		userList = userSection.Instantiate<TugOfWarUserList>();
		userList.Initialize(this.evnt, LeaderboardHelper.MaxEntries);
		UpdateScores();

		SelectTab(Tabs.Users);
		userTabButton.SetAction(() => SelectTab(Tabs.Users));
		rewardTabButton.SetAction(() => SelectTab(Tabs.Rewards));

		eventListener.Listen(EventKeys.LeaderboardsUpdated, UpdateScores);
		eventListener.Listen(TugOfWarBoardInfo.TugOfWarVsBoardUpdate, userList.UpdateWinningTeam);
		// There is no intro animation, so completion is signalled right away.
		UnityActionExtensions.SafeInvoke(onIntroComplete);
	}

	public void OnShown()
	{
	}

	/// <summary>
	/// Scores come from the team board for this event. The user list computes the local rank, which
	/// then selects the highlighted reward row.
	/// </summary>
	public void UpdateScores()
	{
		LeaderboardManager.LeaderboardScores scores = evnt.TugOfWarBoards.TeamBoardScore(evnt.Reference);
		userList.UpdateScores(scores, rewardTierData);
		UpdateRewardTierInfo(userList.SelfRank);
	}

	private void SelectTab(Tabs tab)
	{
		// Only the chosen tab's button is selected and only its section is active.
		userTabButton.SetSelected(tab == Tabs.Users);
		userSection.gameObject.SetActive(tab == Tabs.Users);

		rewardTabButton.SetSelected(tab == Tabs.Rewards);
		rewardSection.SetActive(tab == Tabs.Rewards);
	}

	private void UpdateRewardTierInfo(int rank)
	{
		rewardList.ForEach<TugOfWarRewardEntry>(entry =>
		{
			entry.UpdateCurrentUserTier(rank);
		});
	}
}
