/*
 * Describes a VIP offer loaded from JSON: which tier it grants, for how many minutes, and whether
 * it is a free trial. The tier object is looked up in the store on each read rather than stored.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class VIPProduct {
        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("vip_tier_reference")]
        public readonly string VipTierReference;
        [JsonAlias("duration_minutes")]
        public readonly int    DurationMinutes;
        [JsonAlias("is_free_trial")]
        public readonly bool   IsFreeTrial;

        public VIPProduct() {

        }
        public VIPProduct(string reference, string vipTierReference, int durationMinutes, bool isFreeTrial) {
            Reference       = reference;
            VipTierReference = vipTierReference;
            DurationMinutes = durationMinutes;
            IsFreeTrial     = isFreeTrial;
        }

        [JsonIgnore]
        public System.TimeSpan Duration {
            get {
                // The arguments are hours, minutes and seconds, and TimeSpan carries minutes past
                // 59 into hours, so 90 gives 1 hour 30 minutes.
                return new System.TimeSpan(0, DurationMinutes, 0);
            }
        }

        [JsonIgnore]
        public VIPTier VIPTier {
            get {
                return VIPTierStore.Get(VipTierReference);
            }
        }
    }
}
