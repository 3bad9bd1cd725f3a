/*
 * A reward entry holds an item reference and an amount. It also has optional links to a
 * random-card pool, an alternate reward and a VIP product, each resolved through its store when
 * read. Changing the amount creates a new instance through WithNewAmount, which the scaling and
 * combining helpers build on. CombineDuplicatesAndReplaceByAltIfNeeded first lets AltRewardHelper
 * swap each entry for an alternate, then merges entries that share item and pool id. IsValid
 * requires an active event for collection-point rewards and a non-empty pool for random-card
 * rewards.
 */
using System.Collections.Generic;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
    public class ItemAmountWithData
    {
        /// <summary>
        /// AlternateRewardReference and VipProductReferenceIfApplicable are not assigned here and
        /// stay null.
        /// </summary>
        public ItemAmountWithData()
        {
            ItemReference = null;
            Amount = 0;
            RandomCardRewardPoolIdIfApplicable = null;
        }

        public ItemAmountWithData(
            string itemReference,
            int amount,
            string randomCardRewardPoolIdIfApplicable,
            string alternateRewardReference,
            string vipProductReferenceIfApplicable
        )
        {
            ItemReference = itemReference;
            Amount = amount;
            RandomCardRewardPoolIdIfApplicable = randomCardRewardPoolIdIfApplicable;
            AlternateRewardReference = alternateRewardReference;
            VipProductReferenceIfApplicable = vipProductReferenceIfApplicable;
        }

        public ItemAmountWithData(
            string itemReference,
            int amount
        ) : this(itemReference, amount, null, null, null)
        {
        }

        /// <summary>
        /// Copies only the reference and amount; the pool, alternate and VIP links stay null.
        /// </summary>
        public ItemAmountWithData(
            ItemAmount itemAmount
        ) : this(itemAmount.ItemReference, itemAmount.Amount)
        {
        }

        [JsonAlias("item", false)]
        public readonly string ItemReference;

        [JsonAlias("amount", false)]
        public readonly int Amount;

        /// <summary>
        /// Unlike the other keys this is a settable property, so the pool id can be assigned after
        /// construction.
        /// </summary>
        [JsonAlias("random_card_reward_pool_id_if_applicable", false)]
        public string RandomCardRewardPoolIdIfApplicable { get; set; }

        [JsonAlias("alternate_reward", false)]
        public readonly string AlternateRewardReference;
        
        [JsonAlias("vip_product_reference_if_applicable", false)]
        public readonly string VipProductReferenceIfApplicable;

        [JsonIgnore]
        public Item Item
        {
            get { return ItemStore.Get(ItemReference); }
        }

        [JsonIgnore]
        public AlternateReward AlternateReward
        {
            get { return AlternateRewardStore.Get(AlternateRewardReference); }
        }

        [JsonIgnore]
        public bool IsCurrency
        {
            // Delegates to a freshly built ItemAmount, so the same two currency references apply.
            get { return ItemAmount.IsCurrency; }
        }

        [JsonIgnore]
        public ItemAmount ItemAmount
        {
            get { return new ItemAmount(ItemReference, Amount); }
        }

        [JsonIgnore]
        public string Name
        {
            get { return Item.Name; }
        }

        [JsonIgnore]
        public List<GiftBoxItem> RandomCardRewardPoolIfApplicable
        {
            get
            {
                // Collects every gift-box entry whose Id equals the pool id; with no match the
                // list is empty, which IsValid treats as invalid for random cards.
                return GiftBoxItemStore.All(item => item.Id == RandomCardRewardPoolIdIfApplicable);
            }
        }

        [JsonIgnore]
        public VIPProduct VipProductIfApplicable {
	        get {
		        // A null reference skips the store lookup and yields null.
		        return VipProductReferenceIfApplicable == null ? null : VIPProductStore.Get(VipProductReferenceIfApplicable);
	        }
        }
	
        /// <summary>
        /// Ignored by JSON and never set inside this class, so it is null until a caller assigns
        /// it.
        /// </summary>
        [JsonIgnore]
        public string GiftBoxForcedDrawReference { get; set; }

        public static List<ItemAmountWithData> CombineDuplicatesAndReplaceByAltIfNeeded(List<ItemAmountWithData> list)
        {
            var combinedList = new List<ItemAmountWithData>();
            // Alternates are applied before merging, so a replaced entry merges under its new
            // reference.
            var mapList = list.Map(entry => entry.ReplacedByAltIfNeeded());
            foreach (var entry in mapList)
            {
                // Entries match only when both item reference and pool id agree, e.g. 100 coins
                // then 50 coins become one 150 entry, while random cards from two pools stay
                // separate. The merged entry is removed and re-added, so it moves to the end of
                // the list.
                var existingEntry = combinedList.Find(itemAmount => itemAmount.ItemReference == entry.ItemReference && itemAmount.RandomCardRewardPoolIdIfApplicable == entry.RandomCardRewardPoolIdIfApplicable);
                if (existingEntry != null)
                {
                    combinedList.Remove(existingEntry);
                    combinedList.Add(existingEntry.WithNewAmount(existingEntry.Amount + entry.Amount));
                }
                else
                {
                    combinedList.Add(entry);
                }
            }

            return combinedList;
        }

        /// <summary>
        /// Keeps the reference, pool id and VIP product, but always clears the alternate reward
        /// reference; GiftBoxForcedDrawReference is not copied either.
        /// </summary>
        public ItemAmountWithData WithNewAmount(int amount)
        {
            return new ItemAmountWithData(
                ItemReference,
                amount,
                RandomCardRewardPoolIdIfApplicable,
                null,
                VipProductReferenceIfApplicable);
        }

        public ItemAmountWithData WithScaledAmount(System.Func<string, float> scaleFunction)
        {
            // The factor is looked up by item reference and the product is truncated toward zero,
            // e.g. factor 1.5 on amount 3 gives 4 (from 4.5).
            return WithNewAmount((int)(scaleFunction.Invoke(ItemReference) * Amount));
        }

        public bool IsValid()
        {
            // Item is fetched from ItemStore on every access; a collection point must have an
            // event that both exists and reports IsActive.
            if (Item.Type == Item.Types.CollectionPoint)
            {
                if (Item.CollectionEventIfApplicable == null)
                {
                    return false;
                }
                
                if (!Item.CollectionEventIfApplicable.IsActive())
                {
                    return false;
                }
            }
            if (Item.Type == Item.Types.RandomCard)
            {
                // The pool property builds a new list on each read, so this condition queries the
                // store twice.
                if (RandomCardRewardPoolIfApplicable == null || RandomCardRewardPoolIfApplicable.IsEmpty())
                {
                    return false;
                }
            }
            return true;
        }
        
        public ItemAmountWithData ReplacedByAltIfNeeded()
        {
            return AltRewardHelper.ReplacedWithAltIfNeeded(this);
        }   
    }
}
