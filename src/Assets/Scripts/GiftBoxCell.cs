/*
 * Models one persisted inventory slot that holds a gift box and its opening timer. SetGiftBox
 * fills the slot in a not-started state, and StartOpen sets CompleteTime from the box's open time
 * minus ad and flash-event discounts. SpeedUpBoxFromAd moves that time earlier, and QuickComplete
 * spends hard currency to finish at once. CollectRewards grants the box's rewards, logs the
 * transaction, empties the slot, and raises both the cell's own event and a global event. Each
 * method that changes state ends by calling Write, and the two discounts are kept as TimeSpan
 * fields but stored as minutes through the double properties.
 */
using System;
using System.Collections.Generic;
//using Model.Stage;
using UnityEngine.Assertions;

#pragma warning disable 0067

namespace Model
{
    /// <summary>
    /// Represent what is inside each cell in the inventory screen.
    /// </summary>
    
    [SQLiteModelName("gift_box_cell")]
    public class GiftBoxCell : PlayerData
    {
        /// <summary>
        /// Backing field for MatchId; it is null for cells saved without one.
        /// </summary>
        private string matchId;
        /// <summary>
        /// Time taken off by watched ads. It adds up across SpeedUpBoxFromAd calls until a reset.
        /// </summary>
        private TimeSpan adTimeDiscount;
        /// <summary>
        /// Set once in StartOpen from the flash event running at that moment.
        /// </summary>
        private TimeSpan flashEventTimeDiscount;

        public GiftBoxCell()
        {
            GiftBoxReference = string.Empty;
        }

        public GiftBoxCell(string reference) : base(reference)
        {
            GiftBoxReference = string.Empty;
        }

        /// <summary>
        /// Raised after StartOpen, after a successful QuickComplete, and after CollectRewards.
        /// </summary>
        public event Action OnCellStatusChanged;

        [VelrilixServices.LitJson.JsonAlias("gift_box_reference", false)]
        public string GiftBoxReference { get; private set; }

        [VelrilixServices.LitJson.JsonAlias("complete_time", false)]
        public DateTime CompleteTime { get; private set; }

        [VelrilixServices.LitJson.JsonAlias("has_started", false)]
        public bool HasStarted { get; private set; }

        [VelrilixServices.LitJson.JsonAlias("stage", false)]
        public string Stage { get; private set; }

        [VelrilixServices.LitJson.JsonAlias("num_ads_watched", false)]
        public int NumAdsWatched { get; private set; }

        [VelrilixServices.LitJson.JsonAlias("match_id", false)]
        public string MatchId
        {
            get
            {
                if (matchId == null)
                {
                    //fix legacy gift box with no match id
                    matchId = Guid.NewGuid().ToString();
                    
                }
                return matchId;
            }
            private set { matchId = value; }
        }

        /// <summary>
        /// Stored in minutes; for example, 90 becomes a TimeSpan of 1 hour 30 minutes.
        /// </summary>
        [VelrilixServices.LitJson.JsonAlias("ad_time_discount", false)]
        public double AdTimeDiscount
        {
            get { return adTimeDiscount.TotalMinutes; }
            private set { adTimeDiscount = TimeSpan.FromMinutes(value);}
        }

        [VelrilixServices.LitJson.JsonAlias("flash_event_time_discount", false)]
        public double FlashEventTimeDiscount
        {
            get { return flashEventTimeDiscount.TotalMinutes; }
            private set { flashEventTimeDiscount = TimeSpan.FromMinutes(value); }
        }

        [VelrilixServices.LitJson.JsonIgnore]
        public bool IsEmpty { get { return string.IsNullOrEmpty(GiftBoxReference); } }

        [VelrilixServices.LitJson.JsonIgnore]
        public int OpenTimeInMinutes { get { return GiftBoxStore.Get(GiftBoxReference).OpenTime; } }

        /// <summary>
        /// Minutes above 59 roll over into hours, so 180 gives 3 hours.
        /// </summary>
        [VelrilixServices.LitJson.JsonIgnore]
        public TimeSpan OpenTime { get { return new TimeSpan(0, OpenTimeInMinutes, 0); } }

        [VelrilixServices.LitJson.JsonIgnore]
        public int CompleteCost
        {
			get 
			{
			    if (FTUEManager.IsActive("ftue_lobby_giftbox"))
                {
                    return 0;
                }

                int minSec = SettingsStore.GetInt("gift_box_complete_minutes_per_hc");
                return UnityEngine.Mathf.CeilToInt((float)RemainingTime.AfterDiscount.TotalMinutes / minSec);
			}
        }

        /// <summary>
        /// Gets the remaining time before you can collect the gift box
        /// </summary>
        [VelrilixServices.LitJson.JsonIgnore]
        public RemainingTimeData RemainingTime
        {
            get
            {
                if (!HasStarted)
                {
                    return new RemainingTimeData(OpenTime, GetTimeDiscountsWithReasons());
                }

                // Clamped at zero so that a CompleteTime in the past gives no negative time.
                var remainingTime = TimeSpan.FromTicks(Math.Max(0, CompleteTime.Ticks - SystemTime.Now.Ticks));
                var totalDiscount = remainingTime + GetTotalTimeDiscount();
                return new RemainingTimeData(totalDiscount, GetTimeDiscountsWithReasons());
            }
        }

        /// <summary>
        /// Ready once the discounted remaining time reaches zero or below.
        /// </summary>
        [VelrilixServices.LitJson.JsonIgnore]
        public bool IsReadyToCollect
        {
            get
            {
                return RemainingTime.AfterDiscount <= TimeSpan.Zero;
            }
        }

        [VelrilixServices.LitJson.JsonIgnore]
        public bool JustRewarded { get; set; }
        /// <summary>
        /// Null when StageStore does not know the stage or no collection event affects it.
        /// </summary>
        [VelrilixServices.LitJson.JsonIgnore]
        public CollectionEvent CollectionEvent
        {
            get
            {
                Stage stage = StageStore.Get(Stage);
                return stage == null ? null : stage.GetAffectingCollectionEvent();
            }
        }

        /// <summary>
        /// Order matters. Empty wins over everything, and Ready is tested before Active, so a
        /// started box whose time has run out reports Ready; Locked means a box is held but not
        /// started.
        /// </summary>
        public GiftBoxCellStates GetBoxCellState()
        {
            GiftBoxCellStates boxState;
            if (IsEmpty)
            {
                boxState = GiftBoxCellStates.Empty;
            }
            else if (IsReadyToCollect)
            {
                boxState = GiftBoxCellStates.Ready;
            }
            else if (HasStarted)
            {
                boxState = GiftBoxCellStates.Active;
            }
            else
            {
                boxState = GiftBoxCellStates.Locked;
            }
            return boxState;
        }

        /// <summary>
        /// Puts a new box in the slot, not started, with discounts and ad count cleared; no event
        /// is raised.
        /// </summary>
        public void SetGiftBox(string reference, string stage, string matchId)
        {
            GiftBoxReference = reference;
            Stage = stage;
            HasStarted = false;
            MatchId = matchId;
            ResetTimeDiscounts();
            NumAdsWatched = 0;
            Write();
        }

        public void StartOpen()
        {
            // The flash discount is fixed here, so an event that starts later does not shorten a
            // box that is already running.
            flashEventTimeDiscount = GetDiscountFromRunningFlashEvent();
            // Ad time added before the start is also taken off; 120 minutes with a 30 minute total
            // discount finishes 90 minutes from now.
            CompleteTime = SystemTime.Now.AddMinutes(OpenTimeInMinutes) - GetTotalTimeDiscount();
            HasStarted = true;
            Write();
            OnCellStatusChanged.SafeInvoke();
        }

        public void SpeedUpBoxFromAd(TimeSpan timeInMinutes)
        {
            // The discount and CompleteTime move by the same amount, which keeps RemainingTime's
            // add-back correct.
            adTimeDiscount += timeInMinutes;
            CompleteTime -= timeInMinutes;
            NumAdsWatched++;
            Write();
        }

        /// <summary>
        /// Returns false and changes nothing if the user can't pay CompleteCost.
        /// </summary>
        public bool QuickComplete(User user, string location)
        {
            TransactionData transactionData = null;
            // Transaction details, including the slot index taken from the store's list, are only
            // built when the cell store is loaded; otherwise null is passed to Consume.
            if (GiftBoxCellStore.Loaded)
            {
                transactionData = new TransactionData("gift_box_rush_spend", "slot_" + GiftBoxCellStore.All().IndexOf(this));
                transactionData.Data
                    .SetGiftbox(GiftBoxReference)
                    .SetTime((int) RemainingTime.AfterDiscount.TotalMinutes)
                    .SetLocation(location)
                    .SetBoxId(MatchId);
            }
            if (user.Consume("hard_currency", transactionData, CompleteCost))
            {
                HasStarted = true;
                // Finishing now with the discounts cleared makes RemainingTime zero, so the cell
                // reads Ready.
                CompleteTime = SystemTime.Now;
                ResetTimeDiscounts();
                NumAdsWatched = 0;
                Write();
                OnCellStatusChanged.SafeInvoke();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The reference is saved and the rewards computed before the slot is emptied, because
        /// GetGiftBoxRewards reads GiftBoxReference. Stage and MatchId are left as they are.
        /// </summary>
        public void CollectRewards(User user, string location)
        {
            string boxRef = GiftBoxReference;
            GiftBox.GetRewardsResult rewardsResult = GetGiftBoxRewards(user);
            TransactionData transactionData = new TransactionData(
                "gift_box_reward_receive",
                Stage);
            transactionData.Data.SetGiftbox(boxRef).SetBoxId(MatchId).SetLocation(location).SetMatchId(MatchId);
            LoggingDataHelper.RecordGiftboxTransaction(transactionData, CollectionEvent);
            GrantedItems returnedItems = user.Grant(rewardsResult.ItemsToGrant, transactionData).GrantedItems;
            returnedItems.SetAdditionalData(new GrantedItems.AdditionalDataBundle.Builder()
                                                .PotentialExtraGiftBoxCards(rewardsResult.PotentialExtraCards)
                                                .Build());

            ResetTimeDiscounts();
            NumAdsWatched = 0;

            GiftBoxReference = string.Empty;
            Write();
            // The cell's own listeners hear about the empty slot before the global reward event
            // fires.
            OnCellStatusChanged.SafeInvoke();

            GrantedRewards rewards = new GrantedRewards(new ItemAmounts(), null, new GiftBoxRewards());
            rewards.GiftBoxRewards.AddRewards(boxRef, returnedItems);
            EventManager.Trigger(EventKeys.GiftBoxCollectRewards, rewards);
        }

        public GiftBox GetGiftBoxModel()
        {
            // During the FTUE the reference gets an ftue_ prefix, so R becomes ftue_R and a
            // separate box definition is looked up.
            return GiftBoxStore.Get(FTUEManager.IsActive("ftue_lobby_giftbox") ? "ftue_" + GiftBoxReference : GiftBoxReference);
        }

        public GiftBox.GetRewardsResult GetGiftBoxRewards(User user)
        {
            // The box level comes from the stage and the user's level, and the match id's hash
            // code is passed along with it.
            return GetGiftBoxModel().GetRewardsAndRecordBoxOpened(GetGiftBoxLevel(user.Level), CollectionEvent, MatchId.GetHashCode());
        }
        public int GetGiftBoxLevel(int userLevel)
        {
            return GiftBoxHelper.GetGiftboxLevelBasedOnStage(Stage, userLevel);
        }

        /// <summary>
        /// Clears only the reference; the start flag, discounts and ad count stay until SetGiftBox
        /// resets them.
        /// </summary>
        public void ForceEmptyCell()
        {
            GiftBoxReference = string.Empty;
            Write();
        }


        /// <summary>
        /// Lists only non-zero discounts, ad before flash event; the list is empty when there are
        /// none.
        /// </summary>
        private List<TimeDiscount> GetTimeDiscountsWithReasons()
        {
            List<TimeDiscount> result = new List<TimeDiscount>();

            if (adTimeDiscount > TimeSpan.Zero)
            {
                result.Add(new TimeDiscount(adTimeDiscount, TimeDiscount.DiscountReason.Ad));    
            }
            if (flashEventTimeDiscount > TimeSpan.Zero)
            {
                result.Add(new TimeDiscount(flashEventTimeDiscount, TimeDiscount.DiscountReason.FlashEvent));
            }

            return result;
        }

        private TimeSpan GetTotalTimeDiscount()
        {
            return adTimeDiscount + flashEventTimeDiscount;
        }

        private void ResetTimeDiscounts()
        {
            adTimeDiscount = TimeSpan.Zero;
            flashEventTimeDiscount = TimeSpan.Zero;
        }

        /// <summary>
        /// Zero unless a SpeedUp flash event is active and affects this box; the discount is
        /// computed from the full open time.
        /// </summary>
        private TimeSpan GetDiscountFromRunningFlashEvent()
        {
            FlashEvent fe = EventHelper.GetActiveFlashEventOfType(FlashEvent.Types.SpeedUp);
            if (fe == null)
            {
                return TimeSpan.Zero;
            }
            if (!fe.FlashEventDataSpeedUp.AffectsGiftBox(GetGiftBoxModel()))
            {
                return TimeSpan.Zero;
            }
            return fe.FlashEventDataSpeedUp.GetTimeDiscount(OpenTime);
        }

        public enum GiftBoxCellStates
        {
            Empty,
            Ready,
            Active,
            Locked,
        }
    }
}
