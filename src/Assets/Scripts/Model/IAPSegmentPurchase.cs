/*
 * Links a segment id to a purchase reference and an optional badge name, resolving both on read:
 * Purchase through PurchaseStore and the badge through ParseEnum.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class IAPSegmentPurchase
    {
        [JsonAlias("segment_id")]
        public readonly int SegmentId;
        [JsonAlias("purchase")]
        public readonly string PurchaseReference;
        [JsonAlias("badge_type_override")]
        public readonly string BadgeTypeOverride;

        public IAPSegmentPurchase() { }

        public IAPSegmentPurchase(int segmentId, string purchaseReference, string badgeTypeOverride)
        {
            SegmentId = segmentId;
            PurchaseReference = purchaseReference;
            BadgeTypeOverride = badgeTypeOverride;
        }

        [JsonIgnore]
        public Purchase Purchase
        {
            get { return PurchaseStore.Get(PurchaseReference); }
        }

        /// <summary>
        /// A null or empty override maps to StoreBadges.Type.None without calling ParseEnum; any
        /// other text is parsed again on every read.
        /// </summary>
        [JsonIgnore]
        public StoreBadges.Type BadgeTypeOverrideEnum
        {
            get
            {
                if (string.IsNullOrEmpty(BadgeTypeOverride))
                {
                    return StoreBadges.Type.None;
                }
                return BadgeTypeOverride.ParseEnum<StoreBadges.Type>();
            }
        }
    }
}
