/*
 * Builds the player profile screen for either the local user or another player. Initialize wires
 * up the sub-items and the customize button once. SetDisplayData rebuilds the avatar; for the
 * local user it fills XP, stats and league tier from local state and renders at once. For another
 * player it renders the passed data behind a loading section while it requests stats from the
 * server with a 30-second timeout. The response re-renders the screen, while a failure or the
 * timeout shows an error modal that runs the back action. UpdateDisplay is the single place that
 * maps Data onto the sections.
 */
using Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace View
{
    public class PlayerProfileView : HomeSubView
    {
        /// <summary>
        /// Profile snapshot from the caller. For the local user, Xp, Stats and LeagueTier are
        /// replaced from local state; for others, the server response may replace Xp and Stats.
        /// FbId and EntityId default to "-1" when they are not given.
        /// </summary>
        public struct Data
        {
            public string UserName;
            public string FbId;
            public string EntityId;
            public long Xp;
            public PlayerStats Stats;
            public LeagueTier LeagueTier;
            public string Hat;
            public string Frame;
            public string Stamp;
            public string Location;
            public bool IsSelf;

            public Data(string userName, long xp, PlayerStats playerStats, LeagueTier leagueTier, string hat, string frame, string stamp, string location, bool isSelf, string fbId = "-1", string entityId = "-1")
            {
                UserName = userName;
                Xp = xp;
                Stats = playerStats;
                LeagueTier = leagueTier;
                Hat = hat;
                Frame = frame;
                Stamp = stamp;
                Location = location;
                IsSelf = isSelf;
                FbId = fbId;
                EntityId = entityId;
            }
        }

        private const float TIMEOUT_TIME = 30f;

        /// <summary>
        /// Keys read from each item of the server response.
        /// </summary>
        private const string REFERENCE = "reference";
        private const string QUANTITY = "quantity";
        private const string PLAYER_STATS = "player_stats";

        [SerializeField] private JButton backButton;
        [SerializeField] private JButton customizeButton;
        [SerializeField] private NotificationBadge customizeNotification;

        [SerializeField] private List<GameObject> sections;
        [SerializeField] private GameObject loadingSection;

        [SerializeField] private PrefabInstantiator avatarContainer;
        [SerializeField] private Text nameFieldText;

        [SerializeField] private PlayerProfileLevelItem levelSection;
        [SerializeField] private LeaguesIconDisplay leaguesSection;

        [SerializeField] private Text millionDollarWinsText;
        [SerializeField] private List<PlayerProfileExpertCollectionItem> expertCollection;
        [SerializeField] private List<PlayerProfileCategoryStatsItem> categoryFields;

        [SerializeField] private PrefabInstantiator loadingIconInstantiator;

        [SerializeField] private TileStampImage background;

        private UserAvatarDisplay avatar;
        private Data data;

        /// <summary>
        /// Lets only the first of the failure callback and the timeout show the error modal, and
        /// stops both from doing so after a success.
        /// </summary>
        private bool hasObtainedResponseFromServer;

        public void Initialize()
        {
            levelSection.Initialize(show: true);

            leaguesSection.Initialize(true);

            categoryFields.ForEach(i => i.Initialize());

            loadingIconInstantiator.Instantiate<GameObject>();

            customizeButton.SetAction(() =>
            {
                EventManager.Trigger(EventKeys.GoToPanel, "Customization", true);
                MillionaireLogger.Instance.CustomizeMenuAppear("profile");
            });
        }

        public void SetDisplayData(Data data)
        {
            this.data = data;

            // The previous avatar is destroyed before a new one is spawned, so repeated calls
            // leave a single avatar.
            avatarContainer.DestroyObject();
            avatar = avatarContainer.Instantiate<UserAvatarDisplay>();
            avatar.ImageFetchPixelSize = SettingsStore.GetInt("facebook_profile_picture_large_px");

            // Only another player's profile needs the loading state, since the local user's data
            // is already at hand.
            DisplayLoadingSection(!this.data.IsSelf);

            if (this.data.IsSelf)
            {
                avatar.InitializeForLocalUser(false);

                // These local values overwrite whatever Xp, Stats and LeagueTier the caller passed
                // in.
                this.data.Xp = Millionaire.Instance.User.ItemCount("xp");
                this.data.Stats = PlayerStats.GetUserInstance();
                this.data.LeagueTier = LeaguesHelper.MostRecentTier;

                customizeButton.SetActive(true);
                customizeNotification.SetCount(EquippedItems.GetNewItemCount());
            }
            else
            {
                avatar.InitializeForStranger(this.data.FbId, this.data.Hat, this.data.Frame);
                avatar.LoadAvatarForStranger();

                customizeButton.SetActive(false);

                // Reset before each request so that the failure handler and the timeout can act
                // for this load.
                hasObtainedResponseFromServer = false;
                RemotePlayerDataManager.GetPlayerStats(this.data.EntityId, OnObtainedRemotePlayerData, OnObtainedRemotePlayerDataFailed);
                // If neither callback has finished within 30 seconds, the timeout runs the failure
                // handler.
                TimeoutHelper.Instance.RegisterTimeout("player_profile_loading", TIMEOUT_TIME, () => OnObtainedRemotePlayerDataFailed());
            }

            // For another player this first renders the caller's data, hidden behind the loading
            // section until the server answers.
            UpdateDisplay();

            // Location must not be null, because ToLower is called on it.
            MillionaireLogger.Instance.PlayerProfileAppear(this.data.IsSelf ? "player" : "other", this.data.Location.ToLower());
        }

        public void SetBackAction(UnityEngine.Events.UnityAction action)
        {
            // Leaving the screen also cancels a pending load timeout, so the error modal cannot
            // appear after the user has gone back.
            action += () =>
            {
                TimeoutHelper.Instance.UnregisterTimeout("player_profile_loading");
            };

            backButton.SetAction(action);
        }

        private void UpdateDisplay()
        {
            nameFieldText.text = data.UserName;
            background.ApplyProperties(data.Stamp);

            leaguesSection.UpdateDisplay(data.LeagueTier);
            levelSection.UpdateLevel(LevelStore.GetLevel(data.Xp), LevelStore.GetXpPair(data.Xp));

            millionDollarWinsText.text = "$" + TextFormatter.Cash(data.Stats.TotalWinnings, numOfDecimals: 2, useRounding: false);

            var allExperts = PlayerExpertStore.All();
            for (var i = 0; i < expertCollection.Count; i++)
            {
                // Entry i shows rarity enum value i + 1, skipping value 0. The total counts every
                // expert whose item has that rarity, and a rarity not covered by the switch shows
                // 0 owned.
                var rarity = (Item.Rarities)i + 1;
                var totalAmount = ExpertStore.All(expert => ItemStore.Get(expert.Reference).Rarity == rarity).Count;

                var ownedAmount = 0;
                switch (rarity)
                {
                    case Item.Rarities.Common: ownedAmount = data.Stats.CollectedCommonExperts; break;
                    case Item.Rarities.Uncommon: ownedAmount = data.Stats.CollectedUncommonExperts; break;
                    case Item.Rarities.Rare: ownedAmount = data.Stats.CollectedRareExperts; break;
                    case Item.Rarities.Epic: ownedAmount = data.Stats.CollectedEpicExperts; break;
                }

                expertCollection[i].UpdateDisplay(rarity, ownedAmount, totalAmount);
            }

            for (var i = 0; i < categoryFields.Count; i++)
            {
                // Same offset as the rarities: field i shows subject enum value i + 1.
                var subject = (Question.SubjectType)i + 1;
                categoryFields[i].UpdateDisplay(subject, data.Stats.GetCorrectRate(subject), data.Stats.GetQuestionCountForSubject(subject));
            }
        }

        #region Server

        private void OnObtainedRemotePlayerData(RemotePlayerDataManager.QueryResponse response)
        {
            hasObtainedResponseFromServer = true;

            // The key is the part of each reference after its first colon; e.g. "prefix:xp" gives
            // xp. A reference with no colon is used whole, since IndexOf returns -1.
            foreach (var item in response.Items)
            {
                var reference = item[REFERENCE] as string;
                var key = reference.Substring(reference.IndexOf(':') + 1);
                switch (key)
                {
                    case "xp":
                        data.Xp = int.Parse(item[QUANTITY].ToString());
                        break;

                    case PLAYER_STATS:
                        // The stats item is serialized and deserialized with LitJson to map its
                        // fields onto PlayerStats.
                        var json = VelrilixServices.LitJson.JsonMapper.ToJson(item);
                        var playerStats = VelrilixServices.LitJson.JsonMapper.ToObject<PlayerStats>(json);
                        data.Stats = playerStats;
                        break;

                    default:
                        break;
                }
            }

            // On success the timeout is cancelled, the loading section is hidden, and the screen
            // re-renders with the server values.
            TimeoutHelper.Instance.UnregisterTimeout("player_profile_loading");

            DisplayLoadingSection(false);
            UpdateDisplay();
        }

        private void OnObtainedRemotePlayerDataFailed()
        {
            if (!hasObtainedResponseFromServer)
            {
                hasObtainedResponseFromServer = true;

                TimeoutHelper.Instance.UnregisterTimeout("player_profile_loading");

                // ForceGoBack is passed as both modal callbacks, so either choice leaves the
                // profile.
                var data = new ConfirmationModal.Data(TranslationStore.Get("offline_modal.title.failure"),
                                                      TranslationStore.Get("generic_error"),
                                                      ForceGoBack, ForceGoBack, null, null);
                EventManager.Trigger(EventKeys.ShowConfirmationModal, data);
            }
        }

        #endregion

        private void ForceGoBack()
        {
            // Runs the back button's action, which includes the timeout cleanup added in
            // SetBackAction.
            backButton.InvokeAction();
        }

        private void DisplayLoadingSection(bool show)
        {
            // Starts at 1, so sections[0] stays visible during loading while the other sections
            // swap with the loading section.
            for (var i = 1; i < sections.Count; i++)
            {
                sections[i].gameObject.SetActive(!show);
            }

            loadingSection.gameObject.SetActive(show);
        }
    }
}
