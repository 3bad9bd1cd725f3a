/*
 * Defines a gift box read from JSON and turns one opening into the items to grant. The box finds
 * its item pool and its type constraints by id in their stores. The private opening routine copies
 * the item pool and lets the active event adjust both lists. It then draws cards one at a time:
 * constraint minimums are filled first, then a rarity is chosen, forced draws are applied and a
 * weighted reward is picked. New experts are taken out of the pool as they are drawn. One extra
 * draw is kept apart as a potential extra card, and the granted list is sorted and paired with
 * event bonus items.
 */
using System;
using System.Collections.Generic;
using VelrilixServices.LitJson;

namespace Model
{
    public class GiftBox
    {
        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("open_time", false)]
        public readonly int OpenTime;

        [JsonAlias("hard_currency_cost", false)]
        public readonly int HardCurrencyCost;

        /// <summary>
        /// Guaranteed card counts per rarity, where index 0 is rarity value 2;
        /// GetRarityRequirementList expands this into one entry per card.
        /// </summary>
        [JsonAlias("rarity_mins", false)]
        public readonly int[] RarityMins;

        /// <summary>
        /// Matches GiftBoxTypeConstraints.Id; every constraint with this id applies to the box.
        /// </summary>
        [JsonAlias("type_constraint_id", false)]
        public readonly string TypeConstraintId;

        /// <summary>
        /// Base number of cards drawn; store purchases by eligible VIP players add bonus cards on
        /// top.
        /// </summary>
        [JsonAlias("item_count", false)]
        public readonly int ItemCount;

        /// <summary>
        /// Matches GiftBoxItem.Id; every entry with this id belongs to the box's pool.
        /// </summary>
        [JsonAlias("item_pool_id", false)]
        public readonly string ItemPoolId;

        [JsonAlias("name", false)]
        public readonly string NameReference;

        [JsonAlias("info", false)]
        public readonly string InfoReference;

        [JsonAlias("type_name", false)]
        public readonly string TypeNameReference;

        /// <summary>
        /// Passed with the stage index to the soft currency scaling of each drawn reward.
        /// </summary>
        [JsonAlias("coin_scale_mod", false)]
        public readonly float CoinScaleMod;

        [JsonAlias("box_image", false)]
        public readonly string BoxImage;

        [JsonAlias("topper_image", false)]
        public readonly string TopperImage;

        [JsonAlias("show_in_store", false)]
        public readonly bool ShowInStore;

        [JsonAlias("upgrade_result", false)]
        public readonly string UpgradeResultReference;

        [JsonAlias("upgrade_prompt_chance", false)]
        public readonly float UpgradePromptChance;

        [JsonAlias("upgrade_cost", false)]
        public readonly int UpgradeCost;

        [JsonAlias("bonus_card_chance", false)]
        public readonly float BonusCardChance;

        [JsonAlias("bonus_card_hard_currency_cost", false)]
        public readonly int BonusCardHardCurrencyCost;

        /// <summary>
        /// Number of draws made after the box contents; their results are returned apart as
        /// potential extra cards and are not granted.
        /// </summary>
        private const int NUM_POTENTIAL_EXTRA_CARDS_TO_COMPUTE = 1;

        public GiftBox() { }

        public GiftBox(string reference, int openTime, int hardCurrencyCost, int[] rarityMins, string typeConstraintId, int itemCount,
            string itemPoolId, string nameReference, string infoReference, string typeNameReference, float coinScaleMod,
            string boxImage, string topperImage, bool showInStore, string upgradeResultReference, float upgradePromptChance, int upgradeCost,
            float bonusCardChance, int bonusCardHardCurrencyCost)
        {
            Reference = reference;
            OpenTime = openTime;
            HardCurrencyCost = hardCurrencyCost;
            RarityMins = rarityMins;
            TypeConstraintId = typeConstraintId;
            ItemCount = itemCount;
            ItemPoolId = itemPoolId;
            NameReference = nameReference;
            InfoReference = infoReference;
            TypeNameReference = typeNameReference;
            CoinScaleMod = coinScaleMod;
            BoxImage = boxImage;
            TopperImage = topperImage;
            ShowInStore = showInStore;
            UpgradeResultReference = upgradeResultReference;
            UpgradePromptChance = upgradePromptChance;
            UpgradeCost = upgradeCost;
            BonusCardChance = bonusCardChance;
            BonusCardHardCurrencyCost = bonusCardHardCurrencyCost;
        }

        /// <summary>
        /// These lookups go through the stores on every access; nothing is cached on the box.
        /// </summary>
        [JsonIgnore]
        public Translation Name { get { return TranslationStore.Get(NameReference); } }

        [JsonIgnore]
        public Translation Info { get { return TranslationStore.Get(InfoReference); } }

        [JsonIgnore]
        public Translation TypeName { get { return TranslationStore.Get(TypeNameReference); } }

        [JsonIgnore]
        public GiftBox UpgradeResult { get { return GiftBoxStore.Get(UpgradeResultReference); } }

        /// <summary>
        /// Counts expert entries in the pool, not cards drawn, so several entries for one expert
        /// each count.
        /// </summary>
        [JsonIgnore]
        public int ExpertCardCount { get { return WeightedItems.CountWhere(item => item.Item.Type == Item.Types.Expert); } }

        [JsonIgnore]
        public int MinExpertCount
        {
            get
            {
                // Only the first expert constraint is read, and the result is 0 when the box has
                // none.
                GiftBoxTypeConstraints match = TypeConstraints.Find(constraint => constraint.ItemType == Item.Types.Expert);
                return match == null ? 0 : match.Min;
            }
        }

        [JsonIgnore]
        public int MinPowerUpCount
        {
            get
            {
                GiftBoxTypeConstraints match = TypeConstraints.Find(constraint => constraint.ItemType == Item.Types.PowerUp);
                return match == null ? 0 : match.Min;
            }
        }

        [JsonIgnore]
        public Item.Rarities MinRarity { get { return (Item.Rarities)WeightedItems.Min(item => (int)item.Item.Rarity, 4); } }

        [JsonIgnore]
        public Item.Rarities MaxRarity { get { return (Item.Rarities)WeightedItems.Max(item => (int)item.Item.Rarity, 1); } }

        [JsonIgnore]
        public int MinSoftCurrency
        {
            get
            {
                // Reads the first pool entry whose item is soft_currency and returns its raw Min,
                // without the stage scaling applied when drawing.
                GiftBoxItem match = WeightedItems.Find(item => item.Item.Reference == "soft_currency");
                return match == null ? 0 : match.Min;
            }
        }

        [JsonIgnore]
        public int MaxSoftCurrency
        {
            get
            {
                GiftBoxItem match = WeightedItems.Find(item => item.Item.Reference == "soft_currency");
                return match == null ? 0 : match.Max;
            }
        }

        [JsonIgnore]
        public List<GiftBoxTypeConstraints> TypeConstraints
        {
            get
            {
                // Filters the constraint store by TypeConstraintId each time the property is read.
                return GiftBoxTypeConstraintsStore.All(constraint => constraint.Id == TypeConstraintId);
            }
        }

        [JsonIgnore]
        public List<GiftBoxItem> WeightedItems
        {
            get
            {
                return GiftBoxItemStore.All(item => item.Id == ItemPoolId);
            }
        }

        /// <summary>
        /// Orders rewards for display. Items of other types come first, then power-ups, then
        /// experts. itemTypeRanks is walked from Expert down, and whichever item has the
        /// earlier-ranked type is placed after the other. Example: a PowerUp a and an item b of any
        /// other type give 1, so a goes after b. Experts of different rarity compare by rarity
        /// sorting index. Every other case, including two different types that are both outside
        /// itemTypeRanks, compares Rank.
        /// </summary>
        public static int RewardSort(Item a, Item b)
        {
            if (a.Type != b.Type)
            {
                foreach (Item.Types itemType in itemTypeRanks)
                {
                    if (a.Type == itemType)
                    {
                        return 1;
                    }
                    if (b.Type == itemType)
                    {
                        return -1;
                    }
                }
            }

            if (a.Type == Item.Types.Expert && a.Rarity != b.Rarity)
            {
                return a.Rarity.SortingIndex().CompareTo(b.Rarity.SortingIndex());
            }

            return a.Rank.CompareTo(b.Rank);
        }

        /// <summary>
        /// A null constraint matches anything. Otherwise an item matches if its reference equals
        /// the constraint's item, or if its type is not None and equals the constraint's type. A
        /// constraint whose ItemType is None therefore matches only its one item.
        /// </summary>
        public static bool IsOfConstraintType(GiftBoxTypeConstraints type, string reference, Item.Types itemType)
        {
            return type == null || type.ItemReference == reference || itemType != Item.Types.None && type.ItemType == itemType;
        }

        /// <summary>
        /// Seeded overload: the draw sequence comes from a fresh Random built on the seed, and the
        /// box is never treated as a store purchase.
        /// </summary>
        public GetRewardsResult GetRewardsAndRecordBoxOpened(int stageIndex, CollectionEvent collectionEvent, int randomSeed)
        {
            return GetRewardsAndRecordBoxOpened(stageIndex, collectionEvent, new Random(randomSeed), false);
        }

        /// <summary>
        /// Uses the shared Gilbert.Rand generator and the campaign collection event that is
        /// currently active.
        /// </summary>
        public GetRewardsResult GetRewardsAndRecordBoxOpened(int stageIndex, bool purchaseFromstore = false)
        {
            return GetRewardsAndRecordBoxOpened(stageIndex, EventHelper.GetActiveCampaignCollectionEvent(), Gilbert.Rand, purchaseFromstore);
        }

        /// <summary>
        /// Label used in error text: no-constraint text for null, the item reference for a
        /// constraint without an item type, else the type name.
        /// </summary>
        private static string TypeConstraintsName(GiftBoxTypeConstraints type)
        {
            return type == null ? "no type constraint" : type.ItemType == Item.Types.None ? type.ItemReference : type.ItemType.ToString();
        }

        private GetRewardsResult GetRewardsAndRecordBoxOpened(int stageIndex, CollectionEvent collectionEvent, Random rand, bool purchasedFromStore)
        {
            List<ItemAmountWithData> itemsToGrant = new List<ItemAmountWithData>();
            List<GiftBoxItem> removedExperts = new List<GiftBoxItem>();
            List<ItemsToGrant> potentialExtraCards = new List<ItemsToGrant>();
            // Pending guaranteed rarities, in ascending value; draws remove entries as they claim
            // them.
            List<Item.Rarities> rarityList = GetRarityRequirementList();
            List<GiftBoxTypeConstraints> modifiedTypeConstraints = TypeConstraints;
            // The pool is copied so the event adjustments and the removal of drawn new experts
            // affect only this opening.
            List<GiftBoxItem> modifiedItems = new List<GiftBoxItem>(WeightedItems);
            EventHelper.ModifyGiftBoxConstraintsAndItems(Reference, modifiedTypeConstraints, modifiedItems, stageIndex, collectionEvent);

            // typeIndex and typeCount persist across draws. typeIndex only moves forward while
            // minimums are being filled, and typeCount holds the cards drawn per constraint for
            // the Min and Max checks.
            int typeIndex = 0;
            int[] typeCount = new int[modifiedTypeConstraints.Count];
            // Example: ItemCount 5 with 2 VIP bonus cards gives 7 granted draws, and the loop then
            // makes one more draw for a potential extra card.
            int numBonusCardsInBox = purchasedFromStore && VIPBenefitsHelper.EligibleForBonusCardsInShopBoxes ? ItemCount + VIPBenefitsHelper.GetNumberOfBonusCardsInShopBoxes() : ItemCount;
            // Forced draws pending for this box; entries are removed as they are used, and the
            // rest go back to the tracker after the loop.
            List<GiftBoxForcedDraw> forcedGiftBoxDraws = GiftBoxForcedDrawTracker.GetForcedDrawsForNextBox();

            // Loop till we have a collection of items to grant of the correct size (plus 1 for figuring out potential "extra copies")
            for (int draw = 0; draw < numBonusCardsInBox + NUM_POTENTIAL_EXTRA_CARDS_TO_COMPUTE; draw++)
            {
                // Returns the next constraint still below its Min, already counted, or null once
                // every minimum is met, which makes this a free draw.
                GiftBoxTypeConstraints type = CalculateTypeFromConstraints(typeCount, modifiedTypeConstraints, ref typeIndex);
                List<GiftBoxItem> validGiftItems = GiftBoxItemsForType(type, typeCount, stageIndex, modifiedTypeConstraints, modifiedItems);

                // The rarity filter comes before forced draws, so a forced item is only forced if
                // it survives this filter.
                Item.Rarities rarity = DetermineRarity(rarityList, type, validGiftItems, draw, rand);
                if (rarity != Item.Rarities.None)
                {
                    validGiftItems.RemoveAll(item => item.Item.Rarity != rarity);
                }

                // If the rarity filter left nothing, one removed new expert may be restored; if
                // none fits, an exception aborts the whole opening.
                AddBackRemovedExpertsIfNoValidItems(validGiftItems, removedExperts, type, rarity);
                GiftBoxForcedDraw forcedDraw = ForceDrawIfApplicable(validGiftItems, forcedGiftBoxDraws);

                LogItemDrawDetails(draw, type, rarity, validGiftItems, stageIndex, typeCount, modifiedTypeConstraints);

                // A free draw picks a constraint by weight from the types still present after the
                // rarity and forced-draw filters. It counts that constraint and keeps only its
                // items.
                if (type == null)
                {
                    GetRandomTypeFromItemListAndFilterGiftBoxItems(typeCount, validGiftItems, modifiedTypeConstraints, rand);
                }

                // A draw with an empty pool is skipped, so the box can end up with fewer than
                // numBonusCardsInBox items.
                if (validGiftItems.IsEmpty())
                {
                    continue;
                }

                // Weighted pick from the remaining pool; soft currency amounts are scaled by stage
                // and CoinScaleMod.
                ItemAmountWithData chosenReward = GiftBoxHelper.ChooseRandomReward(validGiftItems, rand,
                    rewardAmount => GiftBoxHelper.ScaleSoftCurrency(rewardAmount, stageIndex, CoinScaleMod), null).Reward;
                if (forcedDraw != null)
                {
                    chosenReward.GiftBoxForcedDrawReference = forcedDraw.Reference;
                }

                chosenReward = GiftBoxHelper.PostProcessRewardAfterApplyingConstraints(chosenReward);
                // A new, unowned expert loses its pool entry so later draws in this box cannot
                // repeat it, and the entry is kept in removedExperts as a fallback.
                RemoveOtherCopiesOfExpertFromPoolIfNew(chosenReward, removedExperts, modifiedItems);

                // Draws past the box size become separate potential extra cards, each with its own
                // event bonus items.
                if (draw >= numBonusCardsInBox)
                {
                    List<ItemAmountWithData> currentItemList = new List<ItemAmountWithData> { chosenReward };
                    List<BonusItemAmount> bonusItems = GetBonusItems(Reference, currentItemList);
                    potentialExtraCards.Add(new ItemsToGrant(currentItemList, bonusItems));
                }
                else
                {
                    itemsToGrant.Add(chosenReward);
                }
            }

            // Records the opening together with the forced draws this box did not use.
            GiftBoxForcedDrawTracker.RecordBoxOpen(forcedGiftBoxDraws);
            // Items are looked up in ItemStore so RewardSort can compare their type, rarity and
            // rank.
            itemsToGrant.Sort((a, b) => RewardSort(ItemStore.Get(a.ItemReference), ItemStore.Get(b.ItemReference)));
            List<BonusItemAmount> normalItemBonuses = GetBonusItems(Reference, itemsToGrant);
            ItemsToGrant itemsToGrantList = new ItemsToGrant(itemsToGrant, normalItemBonuses);

            return new GetRewardsResult(itemsToGrantList, potentialExtraCards);
        }

        private List<BonusItemAmount> GetBonusItems(string giftBoxReference, List<ItemAmountWithData> baseGrantedItems)
        {
            return EventHelper.GetBonusItemsForGiftBox(giftBoxReference, baseGrantedItems);
        }

        /// <summary>
        /// Removes only the first pool entry for that expert; other entries for the same expert
        /// stay. Owned experts and non-experts leave the pool untouched.
        /// </summary>
        private void RemoveOtherCopiesOfExpertFromPoolIfNew(ItemAmountWithData chosenReward, List<GiftBoxItem> removedExperts, List<GiftBoxItem> modifiedItems)
        {
            if (chosenReward.Item.Type != Item.Types.Expert || PlayerExpertStore.IsExpertOwned(chosenReward.ItemReference))
            {
                return;
            }

            GiftBoxItem copyOfDrawnExpert = modifiedItems.Find(item => item.Reward == chosenReward.ItemReference);
            if (copyOfDrawnExpert == null)
            {
                return;
            }

            removedExperts.Add(copyOfDrawnExpert);
            modifiedItems.Remove(copyOfDrawnExpert);
        }

        /// <summary>
        /// Restores at most one removed expert: the first that matches the draw's constraint as an
        /// Expert, and also matches the drawn rarity unless no rarity was chosen.
        /// </summary>
        private void AddBackRemovedExpertsIfNoValidItems(List<GiftBoxItem> validGiftItems, List<GiftBoxItem> removedExperts, GiftBoxTypeConstraints type, Item.Rarities rarity)
        {
            if (validGiftItems.IsEmpty())
            {
                foreach (var removedExpert in removedExperts)
                {
                    if (IsOfConstraintType(type, removedExpert.Reward, Item.Types.Expert))
                    {
                        if (rarity == Item.Rarities.None || rarity == removedExpert.Item.Rarity)
                        {
                            validGiftItems.Add(removedExpert);
                            break;
                        }
                    }
                }

                if (validGiftItems.IsEmpty())
                {
                    throw new Exception("GiftBox: " + Reference + " had no items with rarity " + rarity + " and type " + TypeConstraintsName(type));
                }
            }
        }

        private void LogItemDrawDetails(int index, GiftBoxTypeConstraints type, Item.Rarities rarity, List<GiftBoxItem> validItems, int stageIndex, int[] typeCount, List<GiftBoxTypeConstraints> modifiedTypeConstraints)
        {
            string typeCounts = "type counts: ";
            string itemPools = "pool: ";

            for (int i = 0; i < typeCount.Length; i++)
            {
                typeCounts += TypeConstraintsName(modifiedTypeConstraints[i]) + " - " + typeCount[i] + "/" + modifiedTypeConstraints[i].Max + "  ";
            }

            foreach (GiftBoxItem giftItem in validItems)
            {
                itemPools += giftItem.Reward + " " + giftItem.Weight + "  ";
            }
        }

        /// <summary>
        /// Walks forward from typeIndex and counts the constraint it returns. Example: with A (Min
        /// 2) and B (Min 1), draws 0 and 1 return A and draw 2 returns B. From draw 3 on it returns
        /// null, with typeIndex equal to the constraint count.
        /// </summary>
        private GiftBoxTypeConstraints CalculateTypeFromConstraints(int[] typeCount, List<GiftBoxTypeConstraints> modifiedTypeConstraints, ref int typeIndex)
        {
            for (; typeIndex < modifiedTypeConstraints.Count; typeIndex++)
            {
                if (typeCount[typeIndex] < modifiedTypeConstraints[typeIndex].Min)
                {
                    typeCount[typeIndex]++;
                    return modifiedTypeConstraints[typeIndex];
                }
            }

            return null;
        }

        /// <summary>
        /// Each constraint that still has a remaining item of positive weight takes part with its
        /// own Weight, and the item's first matching constraint decides which. The chosen
        /// constraint's count rises, which the Max check in GiftBoxItemsForType reads on later
        /// draws.
        /// </summary>
        private void GetRandomTypeFromItemListAndFilterGiftBoxItems(int[] typeCount, List<GiftBoxItem> giftBoxItems, List<GiftBoxTypeConstraints> modifiedTypeConstraints, Random rand)
        {
            Dictionary<int, float> weights = new Dictionary<int, float>();

            foreach (GiftBoxItem giftBoxItem in giftBoxItems)
            {
                int typeIndex = GetConstraintTypeIndexForItem(giftBoxItem.Reward, giftBoxItem.Item.Type, modifiedTypeConstraints);
                if (typeIndex >= 0 && giftBoxItem.Weight > 0)
                {
                    weights[typeIndex] = modifiedTypeConstraints[typeIndex].Weight;
                }
            }

            int weightedTypeIndex = Gilbert.ChooseByWeight(weights, rand);
            GiftBoxTypeConstraints selectedType = modifiedTypeConstraints[weightedTypeIndex];
            typeCount[weightedTypeIndex]++;
            giftBoxItems.RemoveAll(item => !IsOfConstraintType(selectedType, item.Reward, item.Item.Type));
        }

        /// <summary>
        /// A free draw takes the last pending rarity, which has the highest value. A draw for an
        /// item-type constraint picks a random slot below ItemCount minus draw. It claims the
        /// rarity in that slot only if the slot is in the list and the pool holds an item that
        /// rare. Example: ItemCount 5, draw 1 and two pending rarities give slots 0 to 3, a 2-in-4
        /// chance. A constraint on one item reference never sets a rarity.
        /// </summary>
        private Item.Rarities DetermineRarity(List<Item.Rarities> rarityList, GiftBoxTypeConstraints type, List<GiftBoxItem> validGiftItems, int draw, Random rand)
        {
            if (type == null)
            {
                if (!rarityList.IsEmpty())
                {
                    Item.Rarities rarity = rarityList.Last();
                    rarityList.RemoveAt(rarityList.Count - 1);
                    return rarity;
                }
            }
            else if (type.ItemType != Item.Types.None)
            {
                Item.Rarities highestRarity = (Item.Rarities)validGiftItems.Max(item => (int)item.Item.Rarity, 0);
                int randIndex = rand.Next(0, ItemCount - draw);

                // Rarity of chosen item must match our requirement, otherwise we won't draw that rarity
                if (rarityList.Count > randIndex && rarityList[randIndex] <= highestRarity)
                {
                    Item.Rarities rarity = rarityList[randIndex];
                    rarityList.RemoveAt(randIndex);
                    return rarity;
                }
            }

            return Item.Rarities.None;
        }

        /// <summary>
        /// Each draw starts from the stage-prefiltered copy of the pool. A constrained draw keeps
        /// only matching items. A free draw drops items whose first matching constraint has reached
        /// Max, and keeps items that match no constraint.
        /// </summary>
        private List<GiftBoxItem> GiftBoxItemsForType(GiftBoxTypeConstraints type, int[] typeCount, int stageIndex, List<GiftBoxTypeConstraints> modifiedTypeConstraints, List<GiftBoxItem> modifiedItems)
        {
            List<GiftBoxItem> validGiftItems = new List<GiftBoxItem>();
            List<GiftBoxItem> giftBoxItems = GiftBoxHelper.PreFilterRewardPoolBeforeApplyingConstraints(modifiedItems, stageIndex);

            foreach (GiftBoxItem giftBoxItem in giftBoxItems)
            {
                Item.Types itemType = giftBoxItem.Item.Type;

                if (type != null)
                {
                    if (!IsOfConstraintType(type, giftBoxItem.Reward, itemType))
                    {
                        continue;
                    }
                }
                else
                {
                    int typeIndex = GetConstraintTypeIndexForItem(giftBoxItem.Reward, itemType, modifiedTypeConstraints);
                    if (typeIndex >= 0 && typeCount[typeIndex] >= modifiedTypeConstraints[typeIndex].Max)
                    {
                        continue;
                    }
                }

                validGiftItems.Add(giftBoxItem);
            }

            return validGiftItems;
        }

        /// <summary>
        /// Only the first valid item named by a forced draw is forced. The pool is cut to that item
        /// and its entry removed, so each forced draw is used at most once per box.
        /// </summary>
        private GiftBoxForcedDraw ForceDrawIfApplicable(List<GiftBoxItem> validItems, List<GiftBoxForcedDraw> forcedDraws)
        {
            GiftBoxItem itemToForce = validItems.Find(item =>
            {
                return forcedDraws.Exists(forcedDraw => item.Reward == forcedDraw.ItemReference);
            });

            if (itemToForce != null)
            {
                GiftBoxForcedDraw forcedDraw = forcedDraws.Find(candidate => itemToForce.Reward == candidate.ItemReference);
                forcedDraws.Remove(forcedDraw);
                validItems.Clear();
                validItems.Add(itemToForce);

                return forcedDraw;
            }

            return null;
        }

        /// <summary>
        /// Example: RarityMins {0, 2, 1} gives rarity values 3, 3, 4.
        /// </summary>
        private List<Item.Rarities> GetRarityRequirementList()
        {
            List<Item.Rarities> rarityList = new List<Item.Rarities>();

            for (int i = 0; i < RarityMins.Length; i++)
            {
                for (int amountOfItem = 0; amountOfItem < RarityMins[i]; amountOfItem++)
                {
                    rarityList.Add((Item.Rarities)(i + 2)); // 0 is for none and 1 is for Common
                }
            }

            return rarityList;
        }

        /// <summary>
        /// Returns the first matching constraint, so an item matching several is counted under the
        /// earliest; returns -1 when none match.
        /// </summary>
        private int GetConstraintTypeIndexForItem(string reference, Item.Types itemType, List<GiftBoxTypeConstraints> modifiedTypeConstraints)
        {
            for (int i = 0; i < modifiedTypeConstraints.Count; i++)
            {
                if (IsOfConstraintType(modifiedTypeConstraints[i], reference, itemType))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Granted items with their bonuses, plus the potential extra cards, each paired with its
        /// own bonuses.
        /// </summary>
        public struct GetRewardsResult
        {
            public readonly ItemsToGrant ItemsToGrant;
            public readonly List<ItemsToGrant> PotentialExtraCards;

            public GetRewardsResult(ItemsToGrant itemsToGrant, List<ItemsToGrant> potentialExtraCards)
            {
                ItemsToGrant = itemsToGrant;
                PotentialExtraCards = potentialExtraCards;
            }
        }

        // Experts are sorted after other types
        private static Item.Types[] itemTypeRanks = new Item.Types[]
        {
            Item.Types.Expert,
            Item.Types.PowerUp,
        };
    }
}
