/*
 * Turns three kinds of leaderboard rows into one Data value and draws it onto a single row prefab.
 * The three kinds are general leaderboard entities, league display entries, and promote/demote
 * divider settings. Initialize must run first, because it creates the avatar that entry rows and
 * LoadAvatar use. Refresh then checks which half of Data is set and calls PopulateAsEntry or
 * PopulateAsDivider. Each of those switches between mainContent and dividerContent, so the same
 * row can be reused for either kind. Entry rows also build a player-profile payload and bind it to
 * the profile button.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
	/// <summary>
	/// Each constructor sets exactly one of Entry or Divider. A default(Data) has both null, and
	/// Refresh then leaves the row untouched.
	/// </summary>
	public struct Data
	{
		public Data (EntryData entry)
		{
			Entry = entry;
			Divider = null;
		}

		public Data (DividerData divider)
		{
			Entry = null;
			Divider = divider;
		}

		public EntryData? Entry;
		public DividerData? Divider;

		// static

		public static Data FromLeaderboardEntity (LeaderboardManager.Entity entity)
		{
			// The current user is found by comparing the entity id with the stored user id. For
			// that row the name comes from the authentication store and the extra fields come from
			// SelfData, so entity.Data is not parsed.
			bool isSelf = entity.EntityId == AuthenticationStore.UserId;
			LeaderboardHelper.EntityData entityData = isSelf
				? LeaderboardHelper.EntityData.SelfData()
				: LeaderboardHelper.EntityData.Parse(entity.Data);
			// For other players, a missing parsed name falls back to the translated default name.
			string playerName = isSelf ? AuthenticationStore.UserName : (entityData.Name ?? TranslationStore.Get("default_player_name"));
			var league = LeaguesHelper.GetLeagueTierOrDefaultFromReference(entityData.LeagueTier);
			return new Data(new EntryData(
				EntryData.EntryType.Default,
				isSelf,
				playerName,
				entityData.FbId,
				entity.Score,
				entity.Rank,
				entity.DeltaRank,
				entity.EntityId,
				league,
				entityData.AvatarHat,
				entityData.AvatarFrame,
				entityData.ScoreboardStamp));
		}

		/// <summary>
		/// The showRewards flag is passed both as showProfile and as the rewards switch. So false
		/// hides the rewards and also stops the row from opening a profile.
		/// </summary>
		public static Data FromLeagueDisplayEntry (LeaguesHelper.LeagueDisplayDataEntry entry, bool showRewards = true)
		{
			return new Data(new EntryData(
				EntryData.EntryType.Leagues,
				entry.IsSelf,
                entry.IsSelf ? AuthenticationStore.UserName : entry.UserName,
				entry.UserFbId,
				entry.Score,
				entry.Rank,
				-1,
				entry.EntityId,
				entry.Tier,
                entry.Hat,
                entry.Frame,
                entry.IsSelf ? EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Stamp) : entry.Stamp,
				showRewards,
				showRewards ? entry.PossibleRewards : null));
		}

        /// <summary>
        /// A null count means the divider has no promote or no demote part.
        /// </summary>
        public static Data FromDividerParams (int? numPromote, int? numDemote, LeagueTier promoteToTier, LeagueTier demoteToTier, ItemAmountWithData reward = null)
		{
			return new Data(new DividerData(
				numPromote,
				numDemote,
				promoteToTier,
				demoteToTier,
				reward));
		}

		// contained data structs

		public struct EntryData
		{
			/// <summary>
			/// Leagues rows keep the reward icon space visible even when they have no gift-box
			/// reward (see SetRewardsIcon).
			/// </summary>
			public enum EntryType { Default, Leagues }

			public readonly EntryType Type;
			public readonly bool IsSelf;
			public readonly string Name;
			public readonly string FbId;
			public readonly long Score;
			public readonly long Rank;
			public readonly int DeltaRank;
			/// <summary>
			/// When false, PopulateAsEntry clears the profile button's listeners instead of binding
			/// the profile event.
			/// </summary>
			public readonly bool ShowProfile;
			public readonly List<ItemAmountWithData> PossibleRewards;
			public readonly LeagueTier LeagueTier;
			public readonly string EntityId;
			public readonly string Hat;
			public readonly string Frame;
			public readonly string Stamp;

			public EntryData (
					EntryType type,
					bool isSelf,
					string name,
					string fbId,
					long score,
					long rank,
					int deltaRank,
					string entityId,
					LeagueTier leagueTier,
                    string hat,
                    string frame,
                    string stamp,
					bool showProfile = true,
					List<ItemAmountWithData> possibleRewards = null)
			{
				Type = type;
				IsSelf = isSelf;
				Name = name;
				FbId = fbId;
				Score = score;
				Rank = rank;
				DeltaRank = deltaRank;
				EntityId = entityId;
				ShowProfile = showProfile;
				PossibleRewards = possibleRewards;
				LeagueTier = leagueTier;
                Hat = hat;
                Frame = frame;
                Stamp = stamp;
			}
		}

		public struct DividerData
		{
			/// <summary>
			/// PopulateAsDivider only draws the row when at most one of these two counts is
			/// non-null.
			/// </summary>
			public readonly int? NumPromote;
			public readonly int? NumDemote;
			public readonly LeagueTier PromoteToTier;
			public readonly LeagueTier DemoteToTier;
			public readonly ItemAmountWithData Reward;

			public DividerData (int? numPromote, int? numDemote, LeagueTier promoteToTier, LeagueTier demoteToTier, ItemAmountWithData reward = null)
			{
				NumPromote = numPromote;
				NumDemote = numDemote;
				PromoteToTier = promoteToTier;
				DemoteToTier = demoteToTier;
				Reward = reward;
			}
		}
	}

	/// <summary>
	/// Only one of these two containers is active at a time, depending on whether the row shows an
	/// entry or a divider.
	/// </summary>
	[Header("Content Containers")]
	[SerializeField]
	private GameObject mainContent;
	[SerializeField]
	private GameObject dividerContent;

	[Header("Main Content")]
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text rankText;
    [SerializeField]
	private Text nameText;
	[SerializeField]
	private Utilities.PrefabInstantiator rewardIconInstantiator;
	[SerializeField]
	private Utilities.PrefabInstantiator avatarInstantiator;
	[SerializeField]
	private Button profileButton;
	[SerializeField]
	private TileStampImage background;
	[SerializeField]
	private Sprite regularBackground;
	[SerializeField]
	private Sprite selfBackground;
	[SerializeField]
	private ColorDictionary backgroundColorDictionary;

	[Header("Divider Content")]
	[SerializeField]
	private GameObject dividerPromoteIcons;
	[SerializeField]
	private GameObject dividerDemoteIcons;
	[SerializeField]
	private GameObject dividerRewardsPlus;
	[SerializeField]
	private Text dividerDescriptionText;
	[SerializeField]
	private ItemAmountDisplay dividerRewardDisplay;

	/// <summary>
	/// Stays null until Initialize runs, so Refresh, PopulateAsEntry and LoadAvatar depend on
	/// Initialize having been called.
	/// </summary>
	private UserAvatarDisplay avatar;

    public void Initialize ()
	{
		avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
	}

	public void Refresh (LeaderboardEntry.Data data, View.LeaderboardView.LeaderboardType leaderboardType)
	{
		// If both halves were set, the entry would win because it is checked first.
		if (data.Entry != null) {
			PopulateAsEntry(data.Entry.Value, leaderboardType);
		} else if (data.Divider != null) {
			PopulateAsDivider(data.Divider.Value);
		}
	}

	public void LoadAvatar () {
		avatar.LoadAvatarForStranger();
	}

	public void PopulateAsEntry (LeaderboardEntry.Data.EntryData data, View.LeaderboardView.LeaderboardType leaderboardType)
	{
		// Activating the main content and hiding the divider content lets a row that last showed a
		// divider be reused as an entry.
		gameObject.SetActive(true);
		mainContent.SetActive(true);
		dividerContent.SetActive(false);

		nameText.text = data.Name;
		scoreText.text = TextFormatter.Cash(data.Score);

		SetRank(data.Rank);
		SetRewardsIcon(data.PossibleRewards, data.Type == LeaderboardEntry.Data.EntryData.EntryType.Leagues);
		SetBackground(data.IsSelf, data.Stamp);

		InitializeAvatar(data);

		string name = data.Name;
		string fbId = data.FbId;
		// The payload is built now from this entry. It passes the leaderboard type's name as a
		// string and a fresh PlayerStats.
		var playerProfileData = new View.PlayerProfileView.Data(
			name,
			0,
			new PlayerStats(),
			data.LeagueTier,
            data.Hat,
            data.Frame,
            data.Stamp,
			leaderboardType.ToString(),
			data.IsSelf,
			fbId,
			data.EntityId);

        if (data.ShowProfile)
        {
			// The closure captures the payload built above, so a tap shows the profile for this
			// populate call's data.
			profileButton.SetAction(() => EventManager.Trigger(EventKeys.ShowPlayerProfileView, playerProfileData, true));
        }
        else
        {
            // Clearing the listeners stops a reused row from still opening an earlier player's
            // profile.
            profileButton.onClick.RemoveAllListeners();
        }
    }

	public void PopulateAsDivider (LeaderboardEntry.Data.DividerData data)
	{
		gameObject.SetActive(true);
		mainContent.SetActive(false);
		dividerContent.SetActive(true);

		bool needsPromoteIcons = data.NumPromote != null;
		bool needsDemoteIcons = data.NumDemote != null;
		bool needsRewardIcon = data.Reward != null;

		// When both counts are given, the method stops right after switching to divider content.
		// The icons, text and reward display keep whatever state they had before.
		if (needsPromoteIcons && needsDemoteIcons) {
			return;
		}

		// The promote icon group also shows for a reward-only divider. For example, with
		// NumPromote null, NumDemote null and a reward set, promote icons are on and demote icons
		// are off.
		dividerPromoteIcons.SetActive(needsPromoteIcons || needsRewardIcon);
		dividerDemoteIcons.SetActive(needsDemoteIcons);
		if (needsPromoteIcons || needsDemoteIcons) {
			// Only one count can be set at this point. Its value and the target tier's name fill
			// the matching translated description.
			dividerDescriptionText.text = needsPromoteIcons
				? TranslationStore.Format(
					"leagues_leaderboard_entry.divider.promote_description",
					data.NumPromote.Value,
					data.PromoteToTier.Name)
				: TranslationStore.Format(
					"leagues_leaderboard_entry.divider.demote_description",
					data.NumDemote.Value,
					data.DemoteToTier.Name);
		}

		// The plus sign shows only when a reward comes with a promote or demote count. A
		// reward-only divider hides it again below.
		dividerRewardsPlus.SetActive(needsRewardIcon);
		if (needsRewardIcon) {
			dividerRewardDisplay.SetActive(true);
			dividerRewardDisplay.Initialize(data.Reward, null, null, "single", false, true);
			
			// With no count at all, the description falls back to the reward-only text.
			if (!needsPromoteIcons && !needsDemoteIcons) {
				dividerDescriptionText.text = TranslationStore.Get("leagues_leaderboard_entry.divider.reward_only_description");
				dividerRewardsPlus.SetActive(false);
			}
		} else {
			dividerRewardDisplay.SetActive(false);
			return;
		}
		// Only dividers that have a reward reach this line.
		profileButton.onClick.RemoveAllListeners();
	}

	public void TweenRank (int prevRank, int newRank, float duration, float delay)
	{
		// The rank text counts from prevRank to newRank over duration seconds, written as a plain
		// integer. The start is postponed by delay.
		rankText.TweenCount(prevRank: prevRank, newRank: newRank, duration: duration, textTransform: (long val) => val.ToString()).setDelay(delay);
	}

	public void SetRank (long rank)
	{
		// Ranks of zero or below hide the rank text; the text is still written.
		rankText.gameObject.SetActive(rank > 0L);
		rankText.text = rank.ToString();
	}

	private void SetRewardsIcon (List<ItemAmountWithData> possibleRewards, bool forceShowRewardIconSpace = false)
	{
		// Any earlier icon is removed first, so a reused row never shows a stale reward.
		rewardIconInstantiator.DestroyObject();

		// With null or empty rewards, the icon space stays visible only when
		// forceShowRewardIconSpace is true, which PopulateAsEntry passes for Leagues rows.
		if (possibleRewards == null || possibleRewards.IsEmpty()) {
			rewardIconInstantiator.gameObject.SetActive(forceShowRewardIconSpace);
			return;
		}
		// Only GiftBox items count, and just the first is shown. For example, rewards of coins,
		// gift box A and gift box B show A's icon.
		var collectibles = possibleRewards.FindAll((itemAmt) => ItemStore.Get(itemAmt.ItemReference).Type == Item.Types.GiftBox);

		// only collectibles of the same type => same skin atlas
		if (collectibles.IsEmpty()) {
			rewardIconInstantiator.gameObject.SetActive(forceShowRewardIconSpace);
		} else {
			var itemAmt = collectibles.First();
			rewardIconInstantiator.gameObject.SetActive(true);

			ItemIconHelper.Instance.SetIcon(
				new ItemIconHelper.ContainerDescriptor(rewardIconInstantiator),
				new ItemIconHelper.IconDescriptor(itemAmt, true));
		}
	}

	private void SetBackground (bool isSelf, string stamp) {
		// The "self" or "regular" key picks both the sprite and the colour, and the stamp is
		// applied on top.
		background.sprite = isSelf ? selfBackground : regularBackground;
		background.color = backgroundColorDictionary.Get(isSelf ? "self" : "regular");
		background.ApplyProperties(stamp);
	}

	private void InitializeAvatar (LeaderboardEntry.Data.EntryData data)
	{
		// The current user's avatar uses the local user setup. Other players get their Facebook
		// id, hat, frame and league tier, and the tier badge is shown in both cases.
		if (data.IsSelf) {
			avatar.InitializeForLocalUser();
		} else {
			avatar.InitializeForStranger(data.FbId, data.Hat, data.Frame);
			avatar.SetLeagueTier(data.LeagueTier);
		}
		avatar.ToggleLeagueTier (true);
	}
}
