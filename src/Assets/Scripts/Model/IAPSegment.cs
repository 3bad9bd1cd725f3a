/*
 * Pairs a set of segment purchases with segment criteria, an enabled flag and a priority read from
 * JSON keys; it only stores these values and computes nothing.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class IAPSegment
    {
        [JsonAlias("reference")]
        public readonly string Reference;
        /// <summary>
        /// Each entry resolves its own purchase and badge override.
        /// </summary>
        [JsonAlias("segment_purchases")]
        public readonly IAPSegmentPurchase[] SegmentPurchases;
        [JsonAlias("segment_criteria")]
        public readonly SegmentCriteria[] SegmentCriteria;
        [JsonAlias("enabled")]
        public readonly bool Enabled;
        [JsonAlias("priority")]
        public readonly int Priority;

        public IAPSegment() { }

        public IAPSegment(string reference, IAPSegmentPurchase[] segmentPurchases, SegmentCriteria[] segmentCriteria, bool enabled, int priority)
        {
            Reference = reference;
            SegmentPurchases = segmentPurchases;
            SegmentCriteria = segmentCriteria;
            Enabled = enabled;
            Priority = priority;
        }
    }
}
