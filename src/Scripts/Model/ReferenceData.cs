/*
 * Gathers the game's static reference tables into one class. Each readonly field is a
 * ReferenceDepot for one record type, tied by its JsonAlias to a key in the reference data. The
 * static LoadAll and UnloadAll never touch these fields. Instead they call Load or Unload on a
 * separate static store per record type, in the same alphabetical order as the fields are
 * declared. The German and English fields for FTUE questions and translations share a single store
 * call each. Unloading runs in the same order as loading, not in reverse.
 */
using VelrilixServices.LitJson;

namespace Model {
	/// <summary>Class for handling all staticData</summary>
	public class ReferenceData {
		/// <summary>
		/// Every alias is the snake_case table name followed by the same 22.0.0 suffix, and the key
		/// must match exactly, suffix included, for its field to be read.
		/// </summary>
		[JsonAlias("achievement22.0.0")]
		public readonly ReferenceDepot<Achievement> Achievement;
		[JsonAlias("ad_placement22.0.0")]
		public readonly ReferenceDepot<AdPlacement> AdPlacement;
		[JsonAlias("alternate_reward22.0.0")]
		public readonly ReferenceDepot<AlternateReward> AlternateReward;
		[JsonAlias("calendar22.0.0")]
		public readonly ReferenceDepot<Calendar> Calendar;
		[JsonAlias("calendar_day22.0.0")]
		public readonly ReferenceDepot<CalendarDay> CalendarDay;
		[JsonAlias("collection_event22.0.0")]
		public readonly ReferenceDepot<CollectionEvent> CollectionEvent;
		/// <summary>
		/// Here the language code comes before the table name (de-, en-), while the field name
		/// carries it as a suffix instead; both language variants use the FtueQuestion record type.
		/// </summary>
		[JsonAlias("de-ftue_question22.0.0")]
		public readonly ReferenceDepot<FtueQuestion> FtueQuestion_de;
		/// <summary>
		/// German translations, paired with Translation_en below; both use the Translation record
		/// type.
		/// </summary>
		[JsonAlias("de-translation22.0.0")]
		public readonly ReferenceDepot<Translation> Translation_de;
		[JsonAlias("en-ftue_question22.0.0")]
		public readonly ReferenceDepot<FtueQuestion> FtueQuestion_en;
		[JsonAlias("en-translation22.0.0")]
		public readonly ReferenceDepot<Translation> Translation_en;
		[JsonAlias("equippable_item22.0.0")]
		public readonly ReferenceDepot<EquippableItem> EquippableItem;
		[JsonAlias("expert22.0.0")]
		public readonly ReferenceDepot<Expert> Expert;
		[JsonAlias("expert_knowledge22.0.0")]
		public readonly ReferenceDepot<ExpertKnowledge> ExpertKnowledge;
		[JsonAlias("expert_level_info22.0.0")]
		public readonly ReferenceDepot<ExpertLevelInfo> ExpertLevelInfo;
		/// <summary>
		/// The alias spells the name letter by letter with underscores, as the i_a_p and v_i_p
		/// aliases also do, while the field name keeps it as one word.
		/// </summary>
		[JsonAlias("f_t_u_e22.0.0")]
		public readonly ReferenceDepot<FTUE> FTUE;
		[JsonAlias("feature22.0.0")]
		public readonly ReferenceDepot<Feature> Feature;
		[JsonAlias("finigacha_machine22.0.0")]
		public readonly ReferenceDepot<FinigachaMachine> FinigachaMachine;
		[JsonAlias("flash_event22.0.0")]
		public readonly ReferenceDepot<FlashEvent> FlashEvent;
		/// <summary>
		/// RewardTier resolves its gift box references through GiftBoxStore.Get, the store loaded
		/// for this table.
		/// </summary>
		[JsonAlias("gift_box22.0.0")]
		public readonly ReferenceDepot<GiftBox> GiftBox;
		[JsonAlias("gift_box_forced_draw22.0.0")]
		public readonly ReferenceDepot<GiftBoxForcedDraw> GiftBoxForcedDraw;
		[JsonAlias("gift_box_item22.0.0")]
		public readonly ReferenceDepot<GiftBoxItem> GiftBoxItem;
		[JsonAlias("gift_box_streak_bonus22.0.0")]
		public readonly ReferenceDepot<GiftBoxStreakBonus> GiftBoxStreakBonus;
		[JsonAlias("gift_box_type_constraints22.0.0")]
		public readonly ReferenceDepot<GiftBoxTypeConstraints> GiftBoxTypeConstraints;
		[JsonAlias("goal22.0.0")]
		public readonly ReferenceDepot<Goal> Goal;
		[JsonAlias("goal_placement22.0.0")]
		public readonly ReferenceDepot<GoalPlacement> GoalPlacement;
		[JsonAlias("i_a_p_segment22.0.0")]
		public readonly ReferenceDepot<IAPSegment> IAPSegment;
		[JsonAlias("item22.0.0")]
		public readonly ReferenceDepot<Item> Item;
		[JsonAlias("leaderboard22.0.0")]
		public readonly ReferenceDepot<Leaderboard> Leaderboard;
		[JsonAlias("league22.0.0")]
		public readonly ReferenceDepot<League> League;
		[JsonAlias("level22.0.0")]
		public readonly ReferenceDepot<Level> Level;
		[JsonAlias("loading_tip22.0.0")]
		public readonly ReferenceDepot<LoadingTip> LoadingTip;
		[JsonAlias("meta_goal22.0.0")]
		public readonly ReferenceDepot<MetaGoal> MetaGoal;
		[JsonAlias("meta_goal_pool22.0.0")]
		public readonly ReferenceDepot<MetaGoalPool> MetaGoalPool;
		[JsonAlias("notification_with_variants22.0.0")]
		public readonly ReferenceDepot<NotificationWithVariants> NotificationWithVariants;
		[JsonAlias("offer22.0.0")]
		public readonly ReferenceDepot<Offer> Offer;
		[JsonAlias("offer_criteria22.0.0")]
		public readonly ReferenceDepot<OfferCriteria> OfferCriteria;
		[JsonAlias("offer_group22.0.0")]
		public readonly ReferenceDepot<OfferGroup> OfferGroup;
		[JsonAlias("power_up22.0.0")]
		public readonly ReferenceDepot<PowerUp> PowerUp;
		[JsonAlias("purchase22.0.0")]
		public readonly ReferenceDepot<Purchase> Purchase;
		[JsonAlias("question_tier_values22.0.0")]
		public readonly ReferenceDepot<QuestionTierValues> QuestionTierValues;
		[JsonAlias("settings22.0.0")]
		public readonly ReferenceDepot<Settings> Settings;
		/// <summary>
		/// RivalEventBounty reads stages through StageStore.GetMaxUnlockedStage when it scales
		/// bounty costs.
		/// </summary>
		[JsonAlias("stage22.0.0")]
		public readonly ReferenceDepot<Stage> Stage;
		[JsonAlias("v_i_p_benefit22.0.0")]
		public readonly ReferenceDepot<VIPBenefit> VIPBenefit;
		[JsonAlias("v_i_p_product22.0.0")]
		public readonly ReferenceDepot<VIPProduct> VIPProduct;
		[JsonAlias("v_i_p_tier22.0.0")]
		public readonly ReferenceDepot<VIPTier> VIPTier;

		/// <summary>
		/// Calls each store's Load one after another with no try or catch, so an exception from any
		/// store stops every load after it in the list.
		/// </summary>
		public static void LoadAll() {
			AchievementStore.Load();
			AdPlacementStore.Load();
			AlternateRewardStore.Load();
			CalendarStore.Load();
			CalendarDayStore.Load();
			CollectionEventStore.Load();
			// One call covers both FtueQuestion_de and FtueQuestion_en, and no language argument
			// is passed.
			FtueQuestionStore.Load();
			// As with FTUE questions, one call covers both Translation_de and Translation_en.
			TranslationStore.Load();
			EquippableItemStore.Load();
			ExpertStore.Load();
			ExpertKnowledgeStore.Load();
			ExpertLevelInfoStore.Load();
			FTUEStore.Load();
			FeatureStore.Load();
			FinigachaMachineStore.Load();
			FlashEventStore.Load();
			GiftBoxStore.Load();
			GiftBoxForcedDrawStore.Load();
			GiftBoxItemStore.Load();
			GiftBoxStreakBonusStore.Load();
			GiftBoxTypeConstraintsStore.Load();
			GoalStore.Load();
			GoalPlacementStore.Load();
			IAPSegmentStore.Load();
			ItemStore.Load();
			LeaderboardStore.Load();
			LeagueStore.Load();
			LevelStore.Load();
			LoadingTipStore.Load();
			MetaGoalStore.Load();
			MetaGoalPoolStore.Load();
			NotificationWithVariantsStore.Load();
			OfferStore.Load();
			OfferCriteriaStore.Load();
			OfferGroupStore.Load();
			PowerUpStore.Load();
			PurchaseStore.Load();
			QuestionTierValuesStore.Load();
			SettingsStore.Load();
			StageStore.Load();
			VIPBenefitStore.Load();
			VIPProductStore.Load();
			VIPTierStore.Load();
		}

		/// <summary>
		/// Matches LoadAll store for store and in the same order, so a table added to one list
		/// needs its matching call in the other.
		/// </summary>
		public static void UnloadAll() {
			AchievementStore.Unload();
			AdPlacementStore.Unload();
			AlternateRewardStore.Unload();
			CalendarStore.Unload();
			CalendarDayStore.Unload();
			CollectionEventStore.Unload();
			FtueQuestionStore.Unload();
			TranslationStore.Unload();
			EquippableItemStore.Unload();
			ExpertStore.Unload();
			ExpertKnowledgeStore.Unload();
			ExpertLevelInfoStore.Unload();
			FTUEStore.Unload();
			FeatureStore.Unload();
			FinigachaMachineStore.Unload();
			FlashEventStore.Unload();
			GiftBoxStore.Unload();
			GiftBoxForcedDrawStore.Unload();
			GiftBoxItemStore.Unload();
			GiftBoxStreakBonusStore.Unload();
			GiftBoxTypeConstraintsStore.Unload();
			GoalStore.Unload();
			GoalPlacementStore.Unload();
			IAPSegmentStore.Unload();
			ItemStore.Unload();
			LeaderboardStore.Unload();
			LeagueStore.Unload();
			LevelStore.Unload();
			LoadingTipStore.Unload();
			MetaGoalStore.Unload();
			MetaGoalPoolStore.Unload();
			NotificationWithVariantsStore.Unload();
			OfferStore.Unload();
			OfferCriteriaStore.Unload();
			OfferGroupStore.Unload();
			PowerUpStore.Unload();
			PurchaseStore.Unload();
			QuestionTierValuesStore.Unload();
			SettingsStore.Unload();
			StageStore.Unload();
			VIPBenefitStore.Unload();
			VIPProductStore.Unload();
			VIPTierStore.Unload();
		}
	}
}
