/*
 * Tracks a player's items, level and experts on top of the item, level and expert stores. Grants
 * flow from the typed Grant overloads into UnsafeGrant, which handles gift boxes, collection
 * points, xp and experts by item type and reports each change through OnItemUpdate. Gift boxes and
 * random cards grant their contents by calling Grant again. Level is derived from the xp count,
 * and "level" and "xp_percent" in UserDataStore keep level progress so that a changed xp curve can
 * be reconciled at construction. Consume and CanAfford check and subtract stored counts, with
 * energy read from EnergyStore.
 */
using System.Collections.Generic;
using System;

using Utilities;

namespace Model
{
    /// <summary>
    /// Model class of the applications User log.
    /// </summary>
    public class User
    {
        public const string START_DATE_KEY = "created_at";
        private const string INITIAL_VALUES_SET = "initial_values_set";
        /// <summary>
        /// How far the stored in-level progress may drift from the recomputed one, as a fraction of
        /// a level (0.01 is one percent), before xp is rebuilt.
        /// </summary>
        private const float LEVEL_PROGRESS_PERCENT_TOLERANCE = 0.01f;

        /// <summary>
        /// Receives the reference, the signed change, the count before the change and the
        /// transaction. Grants and consumes raise it only when transaction data is present.
        /// </summary>
        public event Action<string, long, long, TransactionData> OnItemUpdate;

        public int Level { get; set; }

        public int UpgradeableExperts { get; private set; }

        /// <summary>
        /// Pair from LevelStore for the current xp and Level; First divided by Second is stored as
        /// the in-level progress fraction.
        /// </summary>
        public Pair<int, int> XpForCurrentLevel
        {
            get
            {
                return LevelStore.GetXpPair( ItemCount( "xp" ), this.Level );
            }
        }

        /// <summary>
        /// Sums the counts of every power-up key in PowerUpStore.
        /// </summary>
        public int LifelineCount
        {
            get
            {
                int count = 0;
                foreach( var powerup in PowerUpStore.AllKeys() )
                {
                    count += (int)ItemCount( powerup );
                }
                return count;
            }
        }

        /// <summary>
        /// The handler is subscribed before SetDefaultValues so that a new player's starting items
        /// are reported. Level must be computed from xp before UpdateXpIfCurveChanged, which
        /// compares against it.
        /// </summary>
        public User(Action<string, long, long, TransactionData> onItemUpdate = null)
        {
            if(onItemUpdate != null)
            {
                OnItemUpdate += onItemUpdate;
            }
            if( FirstTimePlaying() )
            {
                SetDefaultValues();
            }
            GetCurrentLevel( ItemCount( "xp" ) );

            // Makes sure the stored xp value progress on the current level corresponds to the actual progress on the current xp curve.
            UpdateXpIfCurveChanged();

            if( PlayerExpertStore.Loaded )
            {
                PlayerExpertStore.UpdateLegendaryExpertData( this );
                PlayerExpertStore.ClearNewLegendaryExperts();

                UpgradeableExperts = PlayerExpertStore.UpgradeableCount( this, true );
            }
        }

        /// <summary>
        /// SetDefaultValues writes this key last, so if it was never written the defaults are set
        /// again on the next construction.
        /// </summary>
        public static bool FirstTimePlaying()
        {
            // There was no serial key, so this is likely the first time the player is loading up the game
            return !UserDataStore.Exists( INITIAL_VALUES_SET );
        }

        public void GetCurrentLevel( long xP )
        {
            // Level becomes the index of the first level whose RequiredXp exceeds the xp: with
            // required xp 0, 100 and 250, xp 120 gives index 2, so Level 2.
            Level = LevelStore.All().FindIndex( level => level.RequiredXp > xP );
            // No level above the xp (-1), or the first level already above it (0), sets the top
            // level; in the example above, xp 300 gives 3.
            if( Level < 1 )
            {
                Level = LevelStore.Count();
            }
        }

        public GrantedRewards Grant( List<ItemAmountWithData> itemDataList, TransactionData transactionData )
        {
            var grantedRewards = new GrantedRewards();
            // Each item goes through the single-item Grant, and the results are merged in list
            // order.
            itemDataList.ForEach( itemData => grantedRewards.Append( this.Grant( itemData, transactionData ) ) );

            return grantedRewards;
        }

        public GrantedRewards Grant( ItemAmountWithData itemData, TransactionData transactionData )
        {
            // The alt replacement happens before the type checks, so those checks see the
            // replacement item.
            itemData = itemData.ReplacedByAltIfNeeded();

            // special case for Random Card item. It shouldn't go through the normal Grant
            if( itemData.Item.Type == Item.Types.RandomCard )
            {
                GiftBoxRewards rewards = new GiftBoxRewards();
                rewards.AddRewards( itemData.ItemReference, GrantRandomCardRewards( itemData, transactionData ) );
                // The random card item itself is reported as granted, with the picked cards filed
                // as gift box rewards under its reference.
                return new GrantedRewards( new ItemAmounts( itemData.ItemAmount ), rewards, null );
            }

            // special case for VIP products. It shouldn't go through the normal Grant
            if( itemData.Item.Type == Item.Types.VIPProduct )
            {
                // With no VIP product on the item, it falls back to the product of the first
                // output of the simple VIP purchase. That product is redeemed once per unit of
                // amount, and no count is stored.
                VIPProduct vipProduct = itemData.VipProductIfApplicable ?? VIPHelper.GetSimpleVIPPurchase().Output[0].VipProductIfApplicable;
                for( int i = 0; i < itemData.Amount; ++i )
                {
                    VIPHelper.RedeemVipProduct( vipProduct, null );
                }
                return new GrantedRewards( new ItemAmounts( itemData.ItemAmount ) );
            }

            if( transactionData.EventName == "gift_box_reward_receive" )
            {
                // Records the forced draw reference, or the text "NULL" when there is none.
                transactionData.Data.SetStatus( itemData.GiftBoxForcedDrawReference ?? "NULL" );
            }

            return UnsafeGrant( itemData.ItemReference, transactionData, itemData.Amount );
        }

        public GrantedRewards Grant( ItemsToGrant itemsToGrant, TransactionData transactionData )
        {
            GrantedRewards grantedRewards = Grant( itemsToGrant.BaseItemAmounts, transactionData );

            foreach( var bonusItemAmounts in itemsToGrant.BonusItemAmounts )
            {
                // The transaction data for bonus items is a special edge case. If this is a gift box reward, set it to gift_box_reward_receive_bonus
                if( transactionData.EventName == "gift_box_reward_receive" )
                {
                    // Renames the caller's transaction object in place, so the bonus name stays
                    // for every later bonus item and for anything else using the same object.
                    transactionData.UpdateEventName( "gift_box_reward_receive_bonus" );
                }

                this.UnsafeGrant( bonusItemAmounts.Item, transactionData, bonusItemAmounts.Amount );
                // Each bonus entry is added to the result whatever UnsafeGrant returned for it.
                grantedRewards.GrantedItems.BonusItemAmounts.Add( bonusItemAmounts );
            }

            return grantedRewards;
        }

        /// <summary>
        /// When you're trying to grant something that does not directly correspond to an Item without referencing the Item somehow
        /// (for instance when you want to increment the xp or gain an expert and record the transaction), then you should use this
        /// method to grant it. DON'T use it unless you can't directly use Grant ( ItemData itemData ).
        /// </summary>
        public GrantedRewards UnsafeGrant( string reference, TransactionData transactionData, long quantity = 1 )
        {
            // A zero or negative quantity grants nothing and raises no update.
            if( quantity <= 0 )
            {
                return new GrantedRewards();
            }

            // An unknown reference returns an empty result without an error.
            var item = ItemStore.Get( reference );
            if( item == null )
            {
                // Let's not count this as a fail, since this is NYI content.
                return new GrantedRewards();
            }

            GiftBoxRewards giftboxRewards = null;

            var granted = new ItemAmounts();
            // The quantity is narrowed to int here and for collection points, while stored counts
            // keep the full long.
            granted.Add( reference, (int)quantity );

            // The count before the grant; OnItemUpdate reports it as the previous amount.
            long currentQuantity = ItemCount( reference );
            // Gift boxes are not stored as a count: each box is opened and its contents are
            // granted instead.
            if( item.Type == Item.Types.GiftBox )
            {
                giftboxRewards = new GiftBoxRewards();

                giftboxRewards.AddRewards( reference, GrantGiftBoxRewards( item, transactionData, quantity ) );
            }
            else if( item.Type == Item.Types.CollectionPoint )
            {
                // The event helper stores the points, and its return value replaces the reported
                // previous count.
                currentQuantity = EventHelper.GrantCollectionPoints( reference, (int)quantity );
            }
            else
            {
                // Decided before the count changes: an expert counts as new if the player had none
                // or could not yet upgrade it.
                bool newExpert = item.Type == Item.Types.Expert &&
                            (currentQuantity == 0 || PlayerExpertStore.Get( item.Reference ).HasCardsToUpgrade( this ) == false);
                long newQuantity = currentQuantity + quantity;

                PlayerItemStore.SetQuantity( reference, newQuantity );

                if( reference == "xp" )
                {
                    // Passes the new total, from which OnXpGrant recomputes Level and pays
                    // level-up rewards.
                    OnXpGrant( newQuantity, transactionData.Source );
                }
                else if( item.Type == Item.Types.Expert )
                {
                    if( ExpertStore.Get( reference ).Legendary == false )
                    {
                        PlayerExpertStore.UpdateLegendaryExpertData( this );
                    }

                    PlayerStats.UpdateCollectedExperts();
                    // UpgradeableExperts grows only when this grant makes an expert that could not
                    // be upgraded before upgradeable now.
                    if( newExpert && PlayerExpertStore.Get( item.Reference ).HasCardsToUpgrade( this ) )
                    {
                        UpgradeableExperts ++;
                    }
                    EventManager.Trigger( EventKeys.ExpertDataUpdated, false );
                }
                else if( item.Type == Item.Types.Cosmetic )
                {
                    EquippedItems.RecordNewItem( reference );
                }
            }

            if( transactionData != null && OnItemUpdate != null )
            {
                OnItemUpdate( reference, quantity, currentQuantity, transactionData );
            }

            // Runs for every grant that reaches this point, including grants without transaction
            // data.
            PlayerAchievementHelper.RecordItemsGranted();

            return new GrantedRewards( granted, null, giftboxRewards );
        }

        public bool Consume( string reference, TransactionData transactionData, long quantity = 1 )
        {
            // Zero succeeds without touching the store; a negative amount, or more than is owned,
            // fails with no change.
            if( quantity == 0 )
            {
                return true;
            }

            long currentQuantity = ItemCount( reference );
            if( currentQuantity < quantity || quantity < 0 )
            {
                return false;
            }
            else
            {
                long newQuantity = currentQuantity - quantity;
                PlayerItemStore.SetQuantity( reference, newQuantity );

                if( reference == "energy" )
                {
                    // EnergyStore gets both the before and after counts.
                    EnergyStore.OnEnergyConsumed( currentQuantity, newQuantity );
                }

                if( transactionData != null && OnItemUpdate != null )
                {
                    OnItemUpdate( reference, -quantity, currentQuantity, transactionData );
                }

                return true;
            }
        }

        public long ItemCount( string reference )
        {
            // Energy is read from EnergyStore, not from the item store.
            if( reference == "energy" )
            {
                return EnergyStore.CurrentEnergy;
            }
            return PlayerItemStore.GetQuantity( reference );
        }

        public bool CanAfford( string reference, long quantity )
        {
            return ItemCount( reference ) >= quantity;
        }

        public bool Consume( ItemAmounts itemAmounts, TransactionData transactionData )
        {
            // Every amount is checked first, so a cost that cannot be paid consumes nothing.
            if( !CanAfford( itemAmounts ) )
            {
                return false;
            }

            foreach( var item in itemAmounts.Keys )
            {
                Consume( item, transactionData, itemAmounts[ item ] );
            }

            return true;
        }

        public bool CanAfford( ItemAmounts itemAmounts )
        {
            foreach( var item in itemAmounts.Keys )
            {
                if( !CanAfford( item, itemAmounts[ item ] ) )
                {
                    return false;
                }
            }

            return true;
        }

        public void ClearUpgradeableExperts()
        {
            UpgradeableExperts = 0;
        }

        /// <summary>
        /// Checks to see if the current difference between the stored level and the
        /// stored progress towards the next level and the level curve have been modified.
        /// This ensures we don't lose xp progress via these modifications.
        /// </summary>
        public void UpdateXpIfCurveChanged()
        {
            // Needs both stored values; without them, the xp count is kept as it is.
            if( !UserDataStore.Exists( "level" ) || !UserDataStore.Exists( "xp_percent" ) )
            {
                return;
            }

            int storedLevel = UserDataStore.GetInt( "level" );
            float storedLevelProgressPercent = UserDataStore.GetFloat( "xp_percent" );
            // Holds the Level just computed from the current xp.
            int progressPercentFromCurve = this.Level;
            
            Pair<int, int> xpPair = XpForCurrentLevel;
            float curveLevelProgressPercent = (float)xpPair.First / (float)xpPair.Second;

            // Check if we're too different in levels or if slightly off in progress towards the level
            if( storedLevel != progressPercentFromCurve || !Gilbert.ApproximatelyWithinRange( storedLevelProgressPercent, curveLevelProgressPercent, LEVEL_PROGRESS_PERCENT_TOLERANCE ) )
            {
                long totalLevelXp = CalculateXPForLevel( storedLevel, storedLevelProgressPercent );

                GetCurrentLevel( totalLevelXp );
                // Writes the rebuilt total directly, with no OnItemUpdate and no level-up rewards,
                // then refreshes the stored level data.
                PlayerItemStore.SetQuantity( "xp", totalLevelXp );
                StoreXPData();
            }
        }

        /// <summary>
        /// Level is 1-based here: levels[level - 1] is the current level's threshold and
        /// levels[level] the next one. At or beyond the last level it returns the last threshold;
        /// otherwise progress picks a point between the two through Gilbert.LerpLong.
        /// </summary>
        private long CalculateXPForLevel( int level, float progress )
        {
            var levels = LevelStore.All();
            if( level >= levels.Count )
            {
                return levels[levels.Count - 1].RequiredXp;
            }
            return levels[level - 1].RequiredXp + Gilbert.LerpLong( 0, levels[level].RequiredXp - levels[level - 1].RequiredXp, progress );
        }

        private List<GrantedItems> GrantGiftBoxRewards( Item item, TransactionData transactionData, long quantity )
        {
            var grantedItemsList = new List<GrantedItems>();

            var giftBox = GiftBoxStore.Get( item.Reference );

            var isBoxPurchased = transactionData.EventName == "gift_box_purchase";
            // Contents are granted under a separate "gift_box_reward_receive" transaction, which
            // makes Grant record the forced draw status and rename bonus grants.
            TransactionData giftBoxReceiveTransactionData = new TransactionData( "gift_box_reward_receive", transactionData.Source );
            giftBoxReceiveTransactionData.Data.SetGiftbox( giftBox.Reference );

            // Adds the box reference to the incoming transaction only when it is missing.
            if(!transactionData.Data.Contains("giftbox"))
            {
                transactionData.Data.SetGiftbox( giftBox.Reference );
            }

            for( int i = 0; i < quantity; i++ )
            {
                // Each box opens against the highest stage unlocked at the current Level, with the
                // purchase flag passed on.
                GiftBox.GetRewardsResult rewardResult = giftBox.GetRewardsAndRecordBoxOpened( StageStore.GetMaxUnlockedStageIndex( Level ), isBoxPurchased );

                // A unique box ID should be generated for EVERY box granted. It shouldn't be generated (meaning, overwritten) if there's already one (handled in the else case)
                if( (i > 0) || (!transactionData.Data.Contains("box_id")) )
                {
                    transactionData.Data.SetBoxId(Guid.NewGuid().ToString());
                }
                // The receive transaction carries the same id as the box whose contents it grants.
                giftBoxReceiveTransactionData.Data.SetBoxId(transactionData.Data.GetString("box_id"));

                GrantedRewards grantedItemList = Grant( rewardResult.ItemsToGrant, giftBoxReceiveTransactionData );

                var grantedItems = grantedItemList.GrantedItems;
                grantedItems.SetAdditionalData( new GrantedItems.AdditionalDataBundle.Builder().PotentialExtraGiftBoxCards( rewardResult.PotentialExtraCards ).Build() );
                grantedItemsList.Add( grantedItems );

            }

            // Logged once after all boxes are opened, so the incoming transaction then holds the
            // last box's id.
            LoggingDataHelper.RecordGiftboxTransaction( transactionData, null );

            return grantedItemsList;
        }

        private List<GrantedItems> GrantRandomCardRewards( ItemAmountWithData itemData, TransactionData transactionData )
        {
            var grantedItemsList = new List<GrantedItems>();

            // Determine the maximal unlocked stage index, to filter out locked elements in the pool
            int maxUnlockedStageIndex = StageStore.GetMaxUnlockedStageIndex( Level );

            // One pick per unit of amount; the stage filter is applied to the same pool on each
            // pass.
            for( int i = 0; i < itemData.Amount; ++i )
            {
                var rewardPool = GiftBoxHelper.FilterRewardPoolAsSingleStep( itemData.RandomCardRewardPoolIfApplicable,
                    maxUnlockedStageIndex );

                // We can assume the result's not going to be null because the pool won't
                // be null or empty; nominal weights are all > 0, so even if all items
                // get rejected, the pool won't have zero weight on any item
                ItemAmountWithData rewardItemToAdd = GiftBoxHelper.ChooseRandomReward( rewardPool, Gilbert.Rand, null ).Reward;
                // Each pick goes through the full Grant path, so picks of special types are
                // handled there too.
                Grant( rewardItemToAdd, transactionData );
                grantedItemsList.Add( new GrantedItems( rewardItemToAdd.ItemAmount ) );
            }

            return grantedItemsList;
        }

        private void OnXpGrant( long xp, string source )
        {
            int previousLevel = this.Level;
            // xp is the new total; the previous Level is kept to detect a level-up.
            GetCurrentLevel( xp );

            StoreXPData();

            // Level up!
            if( this.Level > previousLevel )
            {
                // Triggered once with the final level, even when several levels are gained.
                EventManager.Trigger( EventKeys.LevelUp, this.Level );

                // One reward round per level gained: going from level 3 to 5 runs for levels 4 and
                // 5, each granting the hard currency and energy set in settings.
                for( int i = previousLevel + 1; i <= this.Level; i++ )
                {
                    TransactionData transactionData = new TransactionData( "player_level_up", source );
                    transactionData.Data.SetMatchId( null ).SetOldLevel( previousLevel ).SetNewLevel( i );
                    UnsafeGrant( "hard_currency", transactionData, SettingsStore.GetInt( "level_up_reward_hard_currency" ) );
                    UnsafeGrant( "energy", transactionData, SettingsStore.GetInt( "level_up_reward_energy" ) );
                }
            }
        }

        void StoreXPData()
        {
            var xpPair = XpForCurrentLevel;
            // Stored as the fraction of the current level completed; UpdateXpIfCurveChanged reads
            // it back.
            UserDataStore.Set( "xp_percent", (float)xpPair.First / (float)xpPair.Second );
            UserDataStore.Set( "level", this.Level );
        }

        void SetDefaultValues()
        {
            var transactionData = new TransactionData( "initial_item_receive", "admin_new_user" );

            // Only items with a positive initial value are set, each reported with a previous
            // count of 0.
            foreach( var item in ItemStore.All() )
            {
                if( item.InitialValue > 0 )
                {
                    PlayerItemStore.SetQuantity( item.Reference, item.InitialValue );
                    if( OnItemUpdate != null )
                    {
                        OnItemUpdate( item.Reference, item.InitialValue, 0, transactionData );
                    }
                }
            }

            UserDataStore.Set( INITIAL_VALUES_SET, true );
        }
    }
}
