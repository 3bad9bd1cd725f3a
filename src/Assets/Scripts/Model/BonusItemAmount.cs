/*
 * Immutable value holding an item reference, an integer amount, the reason for the bonus and an
 * optional source, which defaults to null.
 */
namespace Model {
	public struct BonusItemAmount {
		public readonly string           Item;
		public readonly int              Amount;
		public readonly BonusItemReason  Reason;
		public readonly string           Source;

		public BonusItemAmount(string item, int amount, BonusItemReason reason, string source = null) {
			Item   = item;
			Amount = amount;
			Reason = reason;
			Source = source;
		}
	}
}
