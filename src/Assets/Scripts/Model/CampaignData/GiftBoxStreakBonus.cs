/*
 * JSON record for a gift box streak bonus. It points at one free gift box and one purchase, which
 * FreeBox and IAPBox resolve through their stores on each read.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class GiftBoxStreakBonus
    {
        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("type", false)]
        public readonly BonusType Type;

        [JsonAlias("runs", false)]
        public readonly int Runs;

        [JsonAlias("streak", false)]
        public readonly int Streak;

        [JsonAlias("free_box", false)]
        public readonly string FreeBoxReference;

        [JsonAlias("i_a_p_box", false)]
        public readonly string IAPBoxReference;

        public enum BonusType
        {
            None,
            better_box
        }

        public GiftBoxStreakBonus() { }

        public GiftBoxStreakBonus(string reference, BonusType type, int runs, int streak,
            string freeBoxReference, string iAPBoxReference)
        {
            Reference = reference;
            Type = type;
            Runs = runs;
            Streak = streak;
            FreeBoxReference = freeBoxReference;
            IAPBoxReference = iAPBoxReference;
        }

        /// <summary>
        /// FreeBox is looked up in GiftBoxStore, while IAPBox is looked up in PurchaseStore, so the
        /// paid option is a purchase and not a GiftBox.
        /// </summary>
        [JsonIgnore]
        public GiftBox FreeBox { get { return GiftBoxStore.Get(FreeBoxReference); } }

        [JsonIgnore]
        public Purchase IAPBox { get { return PurchaseStore.Get(IAPBoxReference); } }
    }
}
