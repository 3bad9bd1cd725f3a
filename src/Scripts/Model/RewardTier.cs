/*
 * Holds one reward row for a question tier index: a soft currency amount plus a gift box reference
 * string, which the GiftBox property looks up through GiftBoxStore on every read.
 */
using VelrilixServices.LitJson;

namespace Model {
	public class RewardTier {
		[JsonAlias("question_tier_index")]
		public readonly int QuestionTierIndex;
		[JsonAlias("soft_currency")]
		public readonly int SoftCurrency;
		[JsonAlias("gift_box")]
		public readonly string GiftBoxReference;

		public RewardTier() { }

		public RewardTier(int questionTierIndex, int softCurrency, string giftBoxReference) {
			QuestionTierIndex = questionTierIndex;
			SoftCurrency = softCurrency;
			GiftBoxReference = giftBoxReference;
		}

		[JsonIgnore]
		public GiftBox GiftBox => GiftBoxStore.Get(GiftBoxReference);
	}
}
