/*
 * Represents one persisted mailbox entry, and MessageType decides what opening it does. Static
 * factories build each kind with a fresh reference from MailboxMessageStore and the current
 * SystemTime. Validate and CheckExpiry screen a message. Open then either starts a sign-in or
 * share flow, raises the tug-of-war reward event, or grants the attached item inside a
 * Transaction. Read and Seen are the shared state: once both are set, Open returns at once and
 * Validate rejects the message. Changes are saved through the inherited Write.
 */
using System;

using VelrilixServices;
using VelrilixServices.LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Model
{
    [SQLiteModelName("mailbox_message")]
    public class MailboxMessage : PlayerData
    {
        /// <summary>
        /// The MessageType values. PrefabName, LoggingData, Open and Validate switch on these exact
        /// strings, so changing a value changes which branch an already stored message takes.
        /// </summary>
        public const string ADMIN_GRANT = "AdminGrantItemMessage";
        public const string LEADERBOARD = "LeaderboardRewardMessage";
        public const string FB_INVITE_PROMPT = "FacebookInvitePromptMessage";
        public const string FB_INVITE_REWARD = "FacebookInviteRewardMessage";
        public const string FB_SIGN_IN_PROMPT = "FacebookIncentiveMessage";
        public const string FB_SIGN_IN_REWARD = "FacebookSignInRewardMessage";
        public const string TUG_OF_WAR = "TugOfWarResultMessage";

        [JsonAlias("message_type")]
        public string MessageType { get; set; }

        [JsonAlias("body_text")]
        public string BodyText { get; set; }

        [JsonAlias("item_reference")]
        public readonly string ItemReference;

        [JsonAlias("quantity")]
        public readonly int Quantity;

        /// <summary>
        /// Despite the JSON key, this holds the leaderboard name for leaderboard rewards, the
        /// inviting user's name for invite rewards and the feature name for tug-of-war results.
        /// </summary>
        [JsonAlias("leaderboard_name")]
        public string SourceName { get; set; }

        [JsonAlias("rank")]
        public readonly int Rank;

        [JsonAlias("seen")]
        public bool Seen { get; set; }

        [JsonAlias("read")]
        public bool Read { get; set; }

        [JsonAlias("fbId")]
        public readonly string FbId;
        
        [JsonAlias("received_date")]
        public DateTime ReceivedDate { get; set;}

        /// <summary>
        /// Fixed at DateTime.MaxValue. So CanExpire is false, and CheckExpiry's date test only
        /// passes if SystemTime.Now itself equals MaxValue.
        /// </summary>
        [JsonIgnore]
        public DateTime ExpirationDate { get { return DateTime.MaxValue; } }

        [JsonIgnore]
        public bool CanExpire { get { return ExpirationDate < DateTime.MaxValue; } }

        /// <summary>
        /// The four Facebook types share one prefab; every other type uses its own MessageType
        /// string as the prefab name.
        /// </summary>
        [JsonIgnore]
        public string PrefabName
        {
            get
            {
                switch (MessageType)
                {
                    case FB_INVITE_PROMPT:
                    case FB_INVITE_REWARD:
                    case FB_SIGN_IN_PROMPT:
                    case FB_SIGN_IN_REWARD:
                        return "FacebookMessage";
                    default: return MessageType;
                }
            }
        }

        /// <summary>
        /// Builds the analytics record passed to User.Grant in Open; types without a case get null.
        /// An admin grant with an empty SourceName is logged with the source "community".
        /// </summary>
        [JsonIgnore]
        private TransactionData LoggingData
        {
            get
            {
                switch (MessageType)
                {
                    case LEADERBOARD:
                        EventData leaderboardData = new EventData()
                            .SetRank(Rank);
                        return new TransactionData("leaderboard_reward_receive", SourceName, leaderboardData);
                    case ADMIN_GRANT:
                        string source = string.IsNullOrEmpty(SourceName) ? "community" : SourceName;
                        return new TransactionData("item_admin_grant", source);
                    case FB_SIGN_IN_REWARD:
                        return new TransactionData("fb_incent_reward_claim", "system");
                    case FB_INVITE_REWARD:
                        return new TransactionData("fb_reward_receive", "invite_reward");
                    default: return null;
                }
            }
        }

        public MailboxMessage()
        {
            // Needed for JSON deserialization.
        }

        /// <summary>
        /// Reserves a new reference from MailboxMessageStore before the body runs. The readonly
        /// fields can only be assigned here, so factory arguments are fixed for the message's
        /// lifetime.
        /// </summary>
        private MailboxMessage(string messageType, string bodyText = "", string itemReference = "", int quantity = 0, string sourceName = "", int rank = 0, string fbId = "")
            : base(MailboxMessageStore.GetAvailableReference())
        {
            ReceivedDate = SystemTime.Now;
            MessageType = messageType;
            BodyText = bodyText;
            ItemReference = itemReference;
            Quantity = quantity;
            SourceName = sourceName;
            Rank = rank;
            FbId = fbId;
        }

        /// <summary>
        /// Returns true when the message is finished with and false when it stays unread.
        /// grantedRewards is non-null only in the default branch when there is an item and a
        /// positive Quantity; for example, ItemReference "hard_currency" with Quantity 50 returns
        /// the User.Grant result.
        /// </summary>
        public bool Open(out GrantedRewards grantedRewards)
        {
            grantedRewards = null;
            // An already read message grants nothing again, so opening it twice cannot double a
            // reward.
            if (Read) return true;

            switch (MessageType)
            {
                // The prompt kinds start an external flow and return false without calling
                // MarkAsReadAndSeen, so the message stays in the mailbox. Their stored item and
                // quantity are not granted here.
                case FB_SIGN_IN_PROMPT:
                    SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("fb_login_button_click_mailbox", null);
                    StandAloneAuthHelper.SignIn(FacebookManager.AuthProvider);
                    return false;
                case FB_INVITE_PROMPT:
                    SingletonMonoBehaviour<MillionaireLogger>.Instance.UIEvent("mailbox_invite_friend_button_click", null);
                    NativeSharingManager.Share("mailbox", SingletonMonoBehaviour<MillionaireLogger>.Instance.LogNativeShareResult, string.Empty, null);
                    return false;
                // TugOfWarBoardInfo derives the reward data from this message and EventManager
                // delivers it. This branch does not mark the message read.
                case TUG_OF_WAR:
                    TugOfWarBoardInfo.RewardData rewardData = TugOfWarBoardInfo.GetRewardData(this);
                    EventManager.Trigger<TugOfWarBoardInfo.RewardData>(EventKeys.OnTugOfWarRewardsGranted, rewardData, true);
                    return true;
                default:
                    // The grant, the read flags and the save run in one Transaction and take
                    // effect together only when Commit is reached. A message with no item, or with
                    // Quantity 0, is still marked read.
                    using (var transaction = new Transaction())
                    {
                        if (!string.IsNullOrEmpty(ItemReference) && Quantity > 0)
                            grantedRewards = Millionaire.Instance.User.Grant(new ItemAmountWithData(ItemReference, Quantity), LoggingData);

                        MarkAsReadAndSeen();
                        transaction.Commit();
                    }
                    return true;
            }
        }

        /// <summary>
        /// CheckExpiry runs first and may mark the message read and seen as a side effect, so a
        /// message that is already read and seen always fails. A tug-of-war message needs its
        /// ItemReference to name a TugOfWar collection event. Any other message passes if it
        /// carries no item or its item exists in ItemStore.
        /// </summary>
        public bool Validate()
        {
            if (CheckExpiry()) return false;
            switch (MessageType)
            {
                case TUG_OF_WAR:
                    var eventData = CollectionEventStore.Get(ItemReference);
                    var hasCorrectData = eventData != null && eventData.Type == CollectionEvent.Types.TugOfWar;
                    return hasCorrectData;
                default:
                    return string.IsNullOrEmpty(ItemReference) || ItemStore.Get(ItemReference) != null;
            }
        }

        /// <summary>
        /// Sets both flags and saves them at once with Write(true).
        /// </summary>
        public void MarkAsReadAndSeen()
        {
            Read = true;
            Seen = true;
            Write(true);
        }

        /// <returns>True if the message is already read+seen or has just been marked as read+seen due to being too old</returns>
        public bool CheckExpiry()
        {
            // A message that is both read and seen counts as expired, which is how Validate
            // filters out handled messages.
            if (Seen && Read) return true;
            DateTime expirationDate = ExpirationDate;
            bool canExpire = (expirationDate <= SystemTime.Now);
            if (canExpire)
                MarkAsReadAndSeen();
            return canExpire;
        }

        public static MailboxMessage NewAdminGrantItem(string itemReference, int quantity, string customMessage = "")
        {
            return new MailboxMessage(ADMIN_GRANT, customMessage, itemReference, quantity);
        }

        public static MailboxMessage NewFacebookIncentive()
        {
            // The prompt factories store the reward currency and the amount from SettingsStore so
            // the message can display them. Open does not grant anything for prompts.
            return new MailboxMessage(FB_SIGN_IN_PROMPT, itemReference: "hard_currency", quantity: SettingsStore.GetInt("facebook_sign_in_reward_amount"));
        }

        public static MailboxMessage InviteFriendsPrompt()
        {
            return new MailboxMessage(FB_INVITE_PROMPT, itemReference: "hard_currency", quantity: SettingsStore.GetInt("facebook_invite_reward_amount"));
        }

        public static MailboxMessage NewFacebookSignInReward()
        {
            return new MailboxMessage(FB_SIGN_IN_REWARD, itemReference: "hard_currency", quantity: SettingsStore.GetInt("facebook_sign_in_reward_amount"));
        }

        /// <summary>
        /// userName goes to SourceName and fbId to FbId. The amount is read from settings when the
        /// message is created, not when it is opened.
        /// </summary>
        public static MailboxMessage NewFacebookInviteReward(string userName, string fbId)
        {
            return new MailboxMessage(FB_INVITE_REWARD, itemReference: "hard_currency", quantity: SettingsStore.GetInt("facebook_invite_reward_amount"), sourceName: userName, fbId: fbId);
        }

        public static MailboxMessage NewLeaderboardReward(string itemReference, int quantity, string leaderboardName, int rank)
        {
            return new MailboxMessage(LEADERBOARD, itemReference: itemReference, quantity: quantity, sourceName: leaderboardName, rank: rank);
        }

        /// <summary>
        /// Reuses the generic fields: ItemReference holds the event reference, Quantity the team
        /// rank and Rank the opposing rank. Validate relies on ItemReference being the event
        /// reference.
        /// </summary>
        public static MailboxMessage NewTugOfWarResult(string eventReference, int teamRank, string featureName, int vsRank)
        {
            return new MailboxMessage(TUG_OF_WAR, itemReference: eventReference, quantity: teamRank, sourceName: featureName, rank: vsRank);
        }
    }
}
