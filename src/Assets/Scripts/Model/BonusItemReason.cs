namespace Model {
	// Why a BonusItemAmount was granted on top of the base reward.
	public enum BonusItemReason {
		FlashEventBonusXp,
		FlashEventBonusSoftCurrency,
		FlashEventBonusDrop
	}
}
