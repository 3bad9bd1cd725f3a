/*
 * Weighted entry in a gift box reward pool, read from JSON. Entries that share an Id form one
 * pool, which GiftBox selects by ItemPoolId.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class GiftBoxItem
    {
        [JsonAlias("reference", false)]
        public readonly string Reference;

        /// <summary>
        /// Amount range for the reward; GiftBox reads these from the soft_currency entry as the
        /// box's coin range.
        /// </summary>
        [JsonAlias("min", false)]
        public readonly int Min;

        [JsonAlias("max", false)]
        public readonly int Max;

        /// <summary>
        /// Only entries with positive weight let their constraint compete in a free draw's type
        /// choice.
        /// </summary>
        [JsonAlias("weight", false)]
        public readonly float Weight;

        [JsonAlias("min_level", false)]
        public readonly int MinLevel;

        [JsonAlias("reward", false)]
        public readonly string Reward;

        [JsonAlias("alternate_reward", false)]
        public readonly string AlternateRewardReference;

        [JsonAlias("id", false)]
        public readonly string Id;

        [JsonAlias("feature_in_finigacha_machine", false)]
        public readonly bool FeatureInFinigachaMachine;

        public GiftBoxItem() { }

        public GiftBoxItem(string reference, int min, int max, float weight, int minLevel, string reward,
            string alternateRewardReference = null, string id = null,
            bool featureInFinigachaMachine = false)
        {
            Reference = reference;
            Min = min;
            Max = max;
            Weight = weight;
            MinLevel = minLevel;
            Reward = reward;
            AlternateRewardReference = alternateRewardReference;
            Id = id;
            FeatureInFinigachaMachine = featureInFinigachaMachine;
        }

        [JsonIgnore]
        public AlternateReward AlternateReward { get { return AlternateRewardStore.Get(AlternateRewardReference); } }

        /// <summary>
        /// Resolves Reward, not Reference, through ItemStore.
        /// </summary>
        [JsonIgnore]
        public Item Item { get { return ItemStore.Get(Reward); } }

        /// <summary>
        /// Value equality over every field except AlternateRewardReference and
        /// FeatureInFinigachaMachine. List.Remove in GiftBox depends on it to drop a pool entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            GiftBoxItem rhs = (GiftBoxItem)obj;
            return Reference == rhs.Reference && Min == rhs.Min && Max == rhs.Max
                && Weight == rhs.Weight && MinLevel == rhs.MinLevel && Reward == rhs.Reward
                && Id == rhs.Id;
        }
    }
}
