/*
 * Shows one leaderboard row in the tug-of-war user list. Initialize must run first because it
 * creates the avatar that UpdateDisplay uses. UpdateDisplay fills the row from local account data
 * for the user's own row and from parsed entry data for other players. It also wires the row's
 * button to open that player's profile.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class TugOfWarUserEntry : MonoBehaviour
{
	/// <summary>
	/// A null entity means the local user, so the values come from local stores and equipped items
	/// instead.
	/// </summary>
	private struct UserInfo
	{
		public readonly string UserName;
		public readonly string FbId;
		public readonly LeagueTier LeagueTier;
		public readonly string Hat;
		public readonly string Frame;
		public readonly string Stamp;

		public UserInfo(LeaderboardHelper.EntityData entityData)
		{
			if( entityData == null )
			{
				FbId = AuthenticationStore.CredentialFor(FacebookManager.AuthProvider);
				UserName = AuthenticationStore.UserName;
				LeagueTier = LeaguesHelper.MostRecentTier;
				Hat = EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Hat);
				Frame = EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Frame);
				Stamp = EquippedItems.GetEquippedItemRef(Model.EquippableItem.Slots.Stamp);
			}
			else
			{
				FbId = entityData.FbId;
				// A missing name falls back to a translated default.
				UserName = entityData.Name ?? (string) TranslationStore.Get( "default_player_name" );
				LeagueTier = LeaguesHelper.GetActiveLeague().GetTierByReference( entityData.LeagueTier );
				Hat = entityData.AvatarHat;
				Frame = entityData.AvatarFrame;
				Stamp = entityData.ScoreboardStamp;
			}
		}
	}

	[SerializeField] private Image eventIcon;
	[SerializeField] private Text nameText;
	[SerializeField] private Text scoreText;
	[SerializeField] private Text rankText;
	[SerializeField] private ItemAmountDisplay teamRewardDisplay;
	[SerializeField] private GameObject teamRewardOverlay;
	[SerializeField] private PrefabInstantiator avatarInstantiator;
	[SerializeField] private TileStampImage background;
	[SerializeField] private Sprite regularBackground;
	[SerializeField] private Sprite selfBackground;
	[SerializeField] private ColorDictionary backgroundColorDictionary;
	[SerializeField] private Image crownIcon;
	[SerializeField] private SpriteDictionary crownIconsDictionary;
	[SerializeField] private JButton button;

	private UserAvatarDisplay avatar;

	public void Initialize()
	{
		avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
	}

	public void UpdateDisplay(LeaderboardManager.Entity entity, bool isSelf, bool teamIsWinning, ItemAmountWithData teamReward, Sprite teamIcon)
	{
		eventIcon.sprite = teamIcon;
		scoreText.text = entity.Score.ToString();
		rankText.text = entity.Rank.ToString();
		UpdateWinningTeam( teamIsWinning );
		teamRewardDisplay.Initialize(teamReward);

		var userData = isSelf ? new UserInfo(null) : new UserInfo(LeaderboardHelper.EntityData.Parse(entity.Data));

		//Set avatar and tier
		if (isSelf)
		{
			avatar.InitializeForLocalUser(true);
		}
		else
		{
			LeaderboardHelper.EntityData entityData = LeaderboardHelper.EntityData.Parse(entity.Data);
			avatar.InitializeForStranger(entityData.FbId, entityData.AvatarHat, entityData.AvatarFrame, true);
		}

		background.sprite = isSelf ? selfBackground : regularBackground;
		background.color = backgroundColorDictionary.Get(isSelf ? "self" : "regular");
		background.ApplyProperties(userData.Stamp);

		nameText.text = userData.UserName;

		SetCrownIcon(entity.Rank);

		avatar.SetLeagueTier(userData.LeagueTier);
		avatar.ToggleLeagueTier(true);

		var userName = userData.UserName;
        var fbId = userData.FbId;
		// The profile data is built once per update and captured by the button, so a click opens
		// this row's values.
		var playerProfileData = new View.PlayerProfileView.Data(userName, 0L, new PlayerStats(), userData.LeagueTier, userData.Hat, userData.Frame, userData.Stamp, "TugOfWar", isSelf, fbId, entity.EntityId);
		button.SetAction(() => {
			EventManager.Trigger(EventKeys.ShowPlayerProfileView, playerProfileData );
		});
	}

	public void LoadAvatar()
	{
		// This loads the avatar for a stranger row.
		avatar.LoadAvatarForStranger();
	}

	public void UpdateWinningTeam(bool teamIsWinning)
	{
		// The team reward overlay is shown while the team is not winning.
		teamRewardOverlay.SetActive(!teamIsWinning);
	}

	private void SetCrownIcon(long rank)
	{
        // Only ranks 1 to 3 get a crown, and its sprite is looked up by the rank as a string, such
        // as "2".
        bool showCrownIcon = rank >= 1L && rank <= 3L;
        crownIcon.gameObject.SetActive(showCrownIcon);
        if (!showCrownIcon)
        {
        	return;
        }
        crownIcon.sprite = crownIconsDictionary.Get(rank.ToString());
	}
}
