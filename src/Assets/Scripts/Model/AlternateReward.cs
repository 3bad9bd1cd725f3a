/*
 * Pairs a reference with one alternate item amount, read from the JSON keys reference and
 * alternate or passed to the constructor.
 */
using VelrilixServices.LitJson;
namespace Model {
    public class AlternateReward {
        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("alternate")]
        public readonly ItemAmountWithData Alternate;

        public AlternateReward() { }
        public AlternateReward(string reference, ItemAmountWithData alternate) {
            Reference = reference;
            Alternate = alternate;
        }
    }
}
