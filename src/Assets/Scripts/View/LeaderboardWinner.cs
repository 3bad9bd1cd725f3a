/*
 * Fills one leaderboard winner slot with a score, a name, an optional reward and a clickable
 * avatar. Initialize must run first, because it creates the avatar that Refresh then configures.
 * Each Refresh builds a profile data object from the entry. The avatar's click action captures
 * that object, so clicking the avatar raises the profile view event for the entry most recently
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using View;

public class LeaderboardWinner : MonoBehaviour {
    #pragma warning disable 649
    [SerializeField]
    private SpriteDictionary currencyIcons;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text rewardText;

    [SerializeField]
    private Image rewardIcon;

    [SerializeField]
    private GameObject rewardContent;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Utilities.PrefabInstantiator avatarInstantiator;
    #pragma warning restore 649

    /// <summary>
    /// Created by Initialize and reused across every Refresh, so Refresh depends on Initialize
    /// having run.
    /// </summary>
    private UserAvatarDisplay avatar;

    public void Initialize() {
        this.avatar = this.avatarInstantiator.Instantiate<UserAvatarDisplay>();
        this.avatar.ImageFetchPixelSize = SettingsStore.GetInt("facebook_profile_picture_large_px");
    }
    
    public void Refresh(Model.ItemAmount reward, LeaderboardEntry.Data entry, LeaderboardView.LeaderboardType leaderboardType) {
        LeaderboardEntry.Data.EntryData entryData = entry.Entry.Value;
        // A null reward hides the whole reward group rather than showing an empty icon and amount.
        if (reward != null) {
            this.rewardIcon.sprite = this.currencyIcons.Get(reward.ItemReference);
            this.rewardText.text = reward.Amount.ToString();
            this.rewardContent.SetActive(true);
        }
        else {
            this.rewardContent.SetActive(false);
        }
        this.scoreText.text = TextFormatter.Commas(entryData.Score);
        this.nameText.text = entryData.Name;
        // Copied into locals so the click delegate below captures plain values rather than the
        // entry itself.
        string nameText = entryData.Name;
        string fbId = entryData.FbId;
         // The leaderboard type reaches the profile as its enum name string, and stats start as a
         // new empty PlayerStats.
         PlayerProfileView.Data playerProfileData = new PlayerProfileView.Data(nameText, 0L, new PlayerStats(), entryData.LeagueTier, entryData.Hat, entryData.Frame, entryData.Stamp, leaderboardType.ToString(), entryData.IsSelf, fbId, entryData.EntityId);
        // Replaces any earlier click action, so a slot reused for a different entry opens only the
        // newest profile.
        this.avatar.SetOnClickAction(delegate {
            EventManager.Trigger<PlayerProfileView.Data>(EventKeys.ShowPlayerProfileView, playerProfileData, true);
        });
        // The local player's avatar is set up without a Facebook id, while other players load
        // theirs by id, hat and frame.
        if (entryData.IsSelf) {
            this.avatar.InitializeForLocalUser(true);
        }
        else {
            this.avatar.InitializeForStranger(entryData.FbId, entryData.Hat, entryData.Frame, true);
            this.avatar.SetUserName(entryData.Name);
            this.avatar.LoadAvatarForStranger();
        }
        this.avatar.ToggleLeagueTier(true);
        // Sets the pixel size again after the initialize calls, using the same setting as
        // Initialize.
        this.avatar.ImageFetchPixelSize = SettingsStore.GetInt("facebook_profile_picture_large_px");
    }
}
