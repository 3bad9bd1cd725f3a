/*
 * Defines a catalogue of setting keys and a small record pairing one key with its value. Each
 * public const string holds the literal text of one key, and a Settings instance joins such a key
 * (Reference) with its raw text (Value). An instance is filled either by the two-argument
 * constructor or, through the parameterless one, with both members left null. Value is always a
 * string, so any reading of a setting as a number, flag or list has to happen in the code that
 * reads Value.
 */
using VelrilixServices.LitJson;


namespace Model
{
    /// <summary>
    /// Reference is a readonly field while Value has a public setter, so once an instance exists
    /// its key is fixed but its text can be replaced in place. The key constants sit on the same
    /// type, so callers write Settings.ENERGY_MAX and get the text "energy_max".
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// These are const, so C# copies each string into every call site at compile time; editing
        /// a key's text here reaches other assemblies only when they are rebuilt. The string value,
        /// not the constant's name, is the key text: QUESTIONS stands for "questions", and renaming
        /// the constant leaves the key unchanged.
        /// </summary>
        public const string QUESTIONS = "questions";
        /// <summary>
        /// None of answer_time, progress_view_time or question_result_time carries a unit in its
        /// text, unlike energy_refill_minutes further down, and Value is bare text, so this class
        /// records no unit for them.
        /// </summary>
        public const string ANSWER_TIME = "answer_time";
        public const string PROGRESS_VIEW_TIME = "progress_view_time";
        public const string QUESTION_RESULT_TIME = "question_result_time";
        /// <summary>
        /// These two keys share the suffix "_minutes_per_hc"; it is kept exactly as written because
        /// the suffix is part of the key text.
        /// </summary>
        public const string GIFT_BOX_COMPLETE_MINUTES_PER_HC = "gift_box_complete_minutes_per_hc";
        public const string EXPERT_COOLDOWN_MINUTES_PER_HC = "expert_cooldown_minutes_per_hc";
        /// <summary>
        /// Money pot and energy keys use underscores only, with no dotted group prefix;
        /// MONEY_POT_INTERVAL_MINUTES carries a minutes unit in its text while MONEY_POT_AMOUNT and
        /// ENERGY_MAX carry none.
        /// </summary>
        public const string MONEY_POT_INTERVAL_MINUTES = "money_pot_interval_minutes";
        public const string MONEY_POT_AMOUNT = "money_pot_amount";
        public const string ENERGY_REFILL_MINUTES = "energy_refill_minutes";
        public const string ENERGY_MAX = "energy_max";
        public const string FACEBOOK_APP_TOKEN = "facebook_app_token";
        /// <summary>
        /// Both picture-size keys end in "_px"; they are two separate keys, so each one's Value is
        /// held apart from the other's.
        /// </summary>
        public const string FACEBOOK_PROFILE_PICTURE_SIZE_PX = "facebook_profile_picture_size_px";
        public const string FACEBOOK_PROFILE_PICTURE_LARGE_PX = "facebook_profile_picture_large_px";
        /// <summary>
        /// The notification keys all end in "_seconds", a different unit from the "_minutes" and
        /// "_hours" keys elsewhere in this list. Nothing in this class converts between them.
        /// </summary>
        public const string LOCAL_NOTIFICATION_MIN_SCHEDULE_TIME_SECONDS = "local_notification_min_schedule_time_seconds";
        /// <summary>
        /// The three inactive-player keys differ only in their final digit, 1 to 3, so each is a
        /// separate key with its own Value string.
        /// </summary>
        public const string LOCAL_NOTIFICATION_PLAYER_INACTIVE_SECONDS_1 = "local_notification_player_inactive_seconds_1";
        public const string LOCAL_NOTIFICATION_PLAYER_INACTIVE_SECONDS_2 = "local_notification_player_inactive_seconds_2";
        public const string LOCAL_NOTIFICATION_PLAYER_INACTIVE_SECONDS_3 = "local_notification_player_inactive_seconds_3";
        public const string LOCAL_NOTIFICATION_REMINDER_DELAY_SECONDS = "local_notification_reminder_delay_seconds";
        /// <summary>
        /// The event-ending notification key is in seconds, while
        /// EVENT_ENDING_MODAL_TRIGGER_TIME_MINS further down is a separate key in minutes; the two
        /// never share a value.
        /// </summary>
        public const string LOCAL_NOTIFICATION_EVENT_ENDING_SECONDS = "local_notification_event_ending_seconds";
        public const string LOCAL_NOTIFICATION_EVENT_MIN_LENGTH_SECONDS = "local_notification_event_min_length_seconds";
        public const string LOCAL_NOTIFICATION_EVENT_USER_ACTIVE_SECONDS = "local_notification_event_user_active_seconds";
        public const string LOCAL_NOTIFICATION_LEAGUE_ENDING_SECONDS = "local_notification_league_ending_seconds";
        public const string LOCAL_NOTIFICATION_LEAGUE_USER_ACTIVE_SECONDS = "local_notification_league_user_active_seconds";
        /// <summary>
        /// The three URL keys name addresses that would be held as plain text in Value; this class
        /// applies no format check to any value.
        /// </summary>
        public const string TERMS_OF_SERVICE_URL = "terms_of_service_url";
        public const string PRIVACY_POLICY_URL = "privacy_policy_url";
        public const string FAQ_URL = "faq_url";
        public const string LEADERBOARD_MAX_ENTRY_COUNT = "leaderboard_max_entry_count";
        public const string REWARDED_AD_AMOUNT_SOFT_CURRENCY = "rewarded_ad_amount_soft_currency";
        /// <summary>
        /// Dotted keys map to constant names by turning "." into "_": "ab_test.fast_leaderboard"
        /// becomes AB_TEST_FAST_LEADERBOARD. The reverse does not hold, so the key text cannot be
        /// rebuilt from a constant's name.
        /// </summary>
        public const string AB_TEST_FAST_LEADERBOARD = "ab_test.fast_leaderboard";
        /// <summary>
        /// The min/max pairs from here on are independent keys holding text, so this class does not
        /// require min to be at most max or either value to be numeric.
        /// </summary>
        public const string MIN_AUDIENCE_CORRECT_WEIGHT = "min_audience_correct_weight";
        public const string MAX_AUDIENCE_CORRECT_WEIGHT = "max_audience_correct_weight";
        public const string MIN_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER = "min_audience_remaining_weight_multiplier";
        public const string MAX_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER = "max_audience_remaining_weight_multiplier";
        public const string MIN_EXPERT_CORRECT_WEIGHT = "min_expert_correct_weight";
        public const string MIN_EXPERT_MULTIPLIER = "min_expert_multiplier";
        public const string MAX_EXPERT_MULTIPLIER = "max_expert_multiplier";
        public const string MIN_IAP_FOR_AD_FREE = "min_iap_for_ad_free";
        /// <summary>
        /// Each platform has its own key for each of the two ad unit types, four keys in all, so a
        /// value set under the Android key has no effect on the iOS key's value.
        /// </summary>
        public const string INTERSTITIAL_AD_UNIT_ANDROID = "interstitial_ad_unit_android";
        public const string REWARDED_AD_UNIT_ANDROID = "rewarded_ad_unit_android";
        public const string REWARDED_AD_UNIT_IOS = "rewarded_ad_unit_ios";
        public const string INTERSTITIAL_AD_UNIT_IOS = "interstitial_ad_unit_ios";
        public const string AD_MIN_LEVEL = "ad_min_level";
        public const string LEVEL_UP_REWARD_ENERGY = "level_up_reward_energy";
        public const string LEVEL_UP_REWARD_HARD_CURRENCY = "level_up_reward_hard_currency";
        public const string FACEBOOK_INVITE_REWARD_AMOUNT = "facebook_invite_reward_amount";
        public const string FACEBOOK_SIGN_IN_REWARD_AMOUNT = "facebook_sign_in_reward_amount";
        /// <summary>
        /// This key and FACEBOOK_SIGN_IN_REWARD_AMOUNT above both belong to the Facebook settings,
        /// yet their texts start with "fb_" and "facebook_" respectively.
        /// </summary>
        public const string FB_INCENTIVE_POPUP_MIN_LEVEL = "fb_incentive_popup_min_level";
        public const string NATIVE_SHARING_URL = "native_sharing_url";
        public const string LIFELINE_GOAL_MAX = "lifeline_goal_max";
        /// <summary>
        /// Like every "ab_test." key, this one is only a name; how its Value text is read as on or
        /// off is outside this class.
        /// </summary>
        public const string AB_TEST_GOALS_DISABLED = "ab_test.goals_disabled";
        public const string STAT_AVG_MODIFIER = "stat_avg_modifier";
        public const string LTO_MAX_CONCURRENT = "lto_max_concurrent";
        public const string AB_TEST_LTO = "ab_test.lto";
        public const string AB_TEST_REMOVE_ENERGY = "ab_test.remove_energy";
        public const string AB_TEST_REMOVE_COIN_COST = "ab_test.remove_coin_cost";
        public const string AB_TEST_MINI_STORE = "ab_test.mini_store";
        public const string AB_TEST_BOX_ON_RESULT_SCREEN = "ab_test.box_on_result_screen";
        public const string AB_TEST_RATING_PROMPT = "ab_test.rating_prompt";
        public const string ASSET_BUNDLE_PRELOAD_TIME_HOURS = "asset_bundle_preload_time_hours";
        public const string COLLECTION_POINT_HUS_MOD = "collection_point_hus_mod";
        public const string ASSET_BUNDLE_BASE_URL = "asset_bundle_base_url";
        public const string ASK_FRIEND_POWERUP = "ask_friend_powerup";
        public const string SHOW_EVENT_POINTS_IN_PROGRESS_VIEW = "show_event_points_in_progress_view";
        public const string USE_TAP_TO_CONTINUE_IN_PROGRESS_VIEW = "use_tap_to_continue_in_progress_view";
        public const string INITIAL_AVG_FINAL_TIER = "initial_avg_final_tier";
        public const string INITIAL_AVG_CORRECT_QUESTIONS = "initial_avg_correct_questions";
        public const string AB_TEST_EASY_QUESTION_FTUE = "ab_test.easy_question_ftue";
        public const string TUTORIAL_VERSION = "tutorial_version";
        public const string SHOW_QUEUED_MINI_STORE_AT_RESULTS_END = "show_queued_mini_store_at_results_end";
        public const string AB_TEST_EXTRA_LIFE_LIFELINE = "ab_test.extra_life_lifeline";
        public const string STARTER_GAMES_COUNT = "starter_games_count";
        public const string AB_TEST_SCALE_DIFFICULTY = "ab_test.scale_difficulty";
        public const string MILLION_DOLLAR_WINNERS_LOADED = "million_dollar_winners_loaded";
        public const string AB_TEST_MILLION_DOLLAR_WINNERS = "ab_test.million_dollar_winners";
        public const string AB_TEST_LEAGUES = "ab_test.leagues";
        public const string AB_TEST_FREE_GIFTBOX_SYSTEM = "ab_test.free_giftbox_system";
        public const string AB_TEST_SPEED_UP_EXPERT = "ab_test.speed_up_expert";
        public const string LEAGUES_MAX_DIVIDER_ENTRIES = "leagues_max_divider_entries";
        /// <summary>
        /// The constant name writes "_" where the key text has a dot: WALK_AWAY_GET_TEXT_TIMES
        /// stands for "walk_away.get_text_times".
        /// </summary>
        public const string WALK_AWAY_GET_TEXT_TIMES = "walk_away.get_text_times";
        /// <summary>
        /// Here the dot sits before the unit, "lobby_leaderboard_update_period.seconds", though the
        /// constant name reads as if it were all underscores.
        /// </summary>
        public const string LOBBY_LEADERBOARD_UPDATE_PERIOD_SECONDS = "lobby_leaderboard_update_period.seconds";
        /// <summary>
        /// The "pvp." keys use a dotted prefix, while PVP_MIN_OPPONENT_SEARCH_SECONDS and its
        /// neighbours further down start with "pvp_"; a match on the prefix "pvp." finds only the
        /// dotted group.
        /// </summary>
        public const string PVP_GAMES_WITH_HIGHER_MULTIPLIER = "pvp.games_with_higher_multiplier";
        public const string PVP_HIGHER_AVG_MODIFIER = "pvp.higher_avg_modifier";
        public const string PVP_REGULAR_AVG_MODIFIER = "pvp.regular_avg_modifier";
        public const string PVP_PLAYER_DEFAULT_WIN_RATE = "pvp.player_default_win_rate";
        public const string PVP_DEFAULT_AVERAGE_CORRECT_ANSWERS = "pvp.default_average_correct_answers";
        /// <summary>
        /// PVP_PLAYER_TIE_SCORE ("pvp.player_tie_score") and PVP_TIE_SCORE ("pvp.tie_score") are
        /// separate keys despite their similar names.
        /// </summary>
        public const string PVP_PLAYER_TIE_SCORE = "pvp.player_tie_score";
        public const string PVP_TIE_SCORE = "pvp.tie_score";
        /// <summary>
        /// The "expert." keys are dotted, while the EXPERT_HAPPY_LOWER_BOUND group further down
        /// uses "expert_" with an underscore, so the two sets do not share a prefix.
        /// </summary>
        public const string EXPERT_BASE_STAT = "expert.base_stat";
        public const string EXPERT_STAR_VALUE = "expert.star_value";
        public const string EXPERT_BASE_REMOVE_ONE = "expert.base_remove_one";
        public const string EXPERT_BASE_REMOVE_TWO = "expert.base_remove_two";
        public const string POWERUP_FIFTY_FIFTY_ALWAYS_ENABLE = "powerup_fifty_fifty_always_enable";
        public const string AB_TEST_AUTO_SHOW_LEAGUES = "ab_test.auto_show_leagues";
        public const string MINS_BACKGROUNDED_BEFORE_NEW_LOGICAL_SESSION = "mins_backgrounded_before_new_logical_session";
        public const string AB_TEST_SCALE_PURCHASE_SOFT_CURRENCY = "ab_test.scale_purchase_soft_currency";
        public const string LTO_SOFT_CURRENCY_SCALE = "lto_soft_currency_scale";
        public const string SCALE_SOFT_CURRENCY_STAGE_DIVIDER = "scale_soft_currency_stage_divider";
        /// <summary>
        /// This key is distinct from RANDOM_FB_FETCH_MAX_RETRIES ("random_fb_fetch.max_retries")
        /// further down; each holds its own Value.
        /// </summary>
        public const string RANDOM_FACEBOOK_PROFILE_SEARCH_MAX_ATTEMPTS = "random_facebook_profile_search_max_attempts";
        public const string PVP_MIN_OPPONENT_SEARCH_SECONDS = "pvp_min_opponent_search_seconds";
        public const string PVP_MAX_OPPONENT_SEARCH_SECONDS = "pvp_max_opponent_search_seconds";
        public const string PVP_OPPONENT_SEARCH_FINISH_SECONDS = "pvp_opponent_search_finish_seconds";
        public const string EXPERT_HAPPY_LOWER_BOUND = "expert_happy_lower_bound";
        public const string EXPERT_NEUTRAL_LOWER_BOUND = "expert_neutral_lower_bound";
        public const string EXPERT_STARS_LIKELY = "expert_stars_likely";
        public const string EXPERT_STARS_NEUTRAL = "expert_stars_neutral";
        /// <summary>
        /// These keys have two dotted levels, e.g. "pvp.fake_opponent.min_level_ratio", and each
        /// constant name flattens both dots to underscores.
        /// </summary>
        public const string PVP_FAKE_OPPONENT_MIN_LEVEL_RATIO = "pvp.fake_opponent.min_level_ratio";
        public const string PVP_FAKE_OPPONENT_MAX_LEVEL_RATIO = "pvp.fake_opponent.max_level_ratio";
        public const string PVP_FAKE_OPPONENT_LEAGUE_TIER_RARITY_REDUCTION = "pvp.fake_opponent.league_tier_rarity_reduction";
        public const string PVP_FAKE_OPPONENT_LEAGUE_TIER_MIN_LEVEL_PER_INDEX = "pvp.fake_opponent.league_tier_min_level_per_index";
        public const string GUEST_USER_DIGIT_COUNT = "guest_user_digit_count";
        public const string PVP_OPPONENT_SEARCH_FTUE_SECONDS = "pvp_opponent_search_ftue_seconds";
        public const string REWARDED_AD_GIFT_BOX_TIME_MINUTES = "rewarded_ad_gift_box_time_minutes";
        public const string AB_TEST_ACHIEVEMENTS = "ab_test.achievements";
        public const string SCALE_DIFFICULTY_TARGET_CORRECT_QUESTIONS = "scale_difficulty.target_correct_questions";
        public const string AB_TEST_QUESTION_DIFFICULTY_CURVE = "ab_test.question_difficulty_curve";
        public const string QUESTION_DIFFICULTY_INITIAL_TARGET_CORRECT_QUESTIONS = "question_difficulty.initial_target_correct_questions";
        public const string QUESTION_DIFFICULTY_GAMES_TO_TARGET_CORRECT_QUESTIONS = "question_difficulty.games_to_target_correct_questions";
        public const string QUESTION_DIFFICULTY_EASY_QUESTION_GAMES = "question_difficulty.easy_question_games";
        /// <summary>
        /// The rating_prompt group keeps separate Android and iOS URL keys at the end, just as the
        /// ad unit keys do.
        /// </summary>
        public const string RATING_PROMPT_APPEARANCE_LIMIT = "rating_prompt.appearance_limit";
        public const string RATING_PROMPT_MIN_APPEAR_PERIOD_HOURS = "rating_prompt.min_appear_period_hours";
        public const string RATING_PROMPT_MIN_LEVEL = "rating_prompt.min_level";
        public const string RATING_PROMPT_GIFTBOX_REWARD_RARITY_THRESHOLD = "rating_prompt.giftbox_reward_rarity_threshold";
        public const string RATING_PROMPT_LEVEL_MILESTONE = "rating_prompt.level_milestone";
        public const string RATING_PROMPT_TIER_THRESHOLD = "rating_prompt.tier_threshold";
        public const string RATING_PROMPT_ANDROID_URL = "rating_prompt.android_url";
        public const string RATING_PROMPT_IOS_URL = "rating_prompt.ios_url";
        /// <summary>
        /// Low, middle and high bets are three independent keys; nothing here links or orders their
        /// values.
        /// </summary>
        public const string THEMED_STAGE_LOW_BET = "themed_stage_low_bet";
        public const string THEMED_STAGE_MIDDLE_BET = "themed_stage_middle_bet";
        public const string THEMED_STAGE_HIGH_BET = "themed_stage_high_bet";
        public const string AB_TEST_GOAL_COMPLETION_REWARD = "ab_test.goal_completion_reward";
        public const string META_GOAL_POOL = "meta_goal_pool";
        public const string AB_TEST_RETENTION_GOALS = "ab_test.retention_goals";
        /// <summary>
        /// The four "goals." keys share one dotted prefix, while META_GOAL_POOL just above has
        /// none.
        /// </summary>
        public const string GOALS_BOUND_TO_EACH_SLOT = "goals.bound_to_each_slot";
        public const string GOALS_ROLL_OVER_HOUR = "goals.roll_over_hour";
        public const string GOALS_ROLL_OVER_DAY = "goals.roll_over_day";
        public const string GOALS_REFRESH_BUTTON = "goals.refresh_button";
        public const string AB_TEST_STAGE_MASTERY = "ab_test.stage_mastery";
        public const string STAGE_MASTERY_SHOW_UNLOCKED_ONLY_STARS = "stage_mastery.show_unlocked_only_stars";
        public const string PLAY_FTUE_PULSE_DELAY = "play_ftue_pulse_delay";
        /// <summary>
        /// The splash and loader keys form two dotted groups with matching
        /// "progress_bar_text_count" and update-period names, but each group's keys are separate.
        /// </summary>
        public const string SPLASH_PROGRESS_BAR_MAX = "splash.progress_bar_max";
        public const string SPLASH_PROGRESS_BAR_TEXT_COUNT = "splash.progress_bar_text_count";
        public const string SPLASH_PROGRESS_BAR_TEXT_UPDATE_PERIOD_SECONDS = "splash.progress_bar_text_update_period_seconds";
        public const string LOADER_PROGRESS_BAR_TEXT_COUNT = "loader.progress_bar_text_count";
        public const string LOADER_PROGRESS_BAR_TEXT_UPDATE_PERIOD_SECONDS = "loader.progress_bar_text_update_period_seconds";
        public const string LOADER_TIPS_UPDATE_PERIOD_SECONDS = "loader.tips_update_period_seconds";
        public const string AB_TEST_LOADING_SCREEN_TIPS = "ab_test.loading_screen_tips";
        /// <summary>
        /// The scaling and three per-location ad keys ending in "_soft_currency" are separate, so
        /// each location's Value is held apart from the others'.
        /// </summary>
        public const string REWARDED_AD_SCALING_SOFT_CURRENCY = "rewarded_ad_scaling_soft_currency";
        public const string REWARDED_AD_LOBBY_ENABLED_SOFT_CURRENCY = "rewarded_ad_lobby_enabled_soft_currency";
        public const string REWARDED_AD_STORE_ENABLED_SOFT_CURRENCY = "rewarded_ad_store_enabled_soft_currency";
        public const string REWARDED_AD_MODAL_ENABLED_SOFT_CURRENCY = "rewarded_ad_modal_enabled_soft_currency";

        public const string THEMED_POINT_EXP_BASE = "themed_point_exp_base";
        public const string AB_TEST_PHONE_FRIEND_EXPERT = "ab_test.phone_friend_expert";
        public const string PLAYER_STATS_CATEGORY_POINT_MODIFIER = "player_stats.category_point_modifier";

        public const string FRIEND_EXPERT_DAYS_OFFLINE_UNTIL_UNAVAILABLE = "friend_expert.days_offline_until_unavailable";
        public const string FRIEND_EXPERT_COOLDOWN_HOURS = "friend_expert.cooldown_hours";

        public const string RANDOM_FB_FETCH_MAX_RETRIES = "random_fb_fetch.max_retries";
        public const string RANDOM_FB_FETCH_TIMEOUT = "random_fb_fetch.timeout";

        /// <summary>
        /// PRIORITIZE_LOCAL_CONTENT's text has no group prefix and no unit.
        /// </summary>
        public const string PRIORITIZE_LOCAL_CONTENT= "prioritize_local_content";
        public const string AB_TEST_REDUCED_LAUNCH_NEW_USERS = "ab_test.reduced_launch_new_users";
        public const string AB_TEST_HOST_REAL_PHOTOS = "ab_test.host_real_photos";

        public const string PHONE_A_FRIEND_MIN_LEVEL = "phone_a_friend_min_level";
        public const string AB_TEST_LOCALIZED_CONTENT = "ab_test.localized_content";

        /// <summary>
        /// TEMP_ASSET_BUNDLE_VERSION is a key distinct from ASSET_BUNDLE_BASE_URL and
        /// ASSET_BUNDLE_PRELOAD_TIME_HOURS above.
        /// </summary>
        public const string TEMP_ASSET_BUNDLE_VERSION = "temp_asset_bundle_version";
        /// <summary>
        /// This prefix is "ab_test_non_boolean.", not "ab_test." followed by more text: after
        /// "ab_test" comes "_" rather than ".", so a prefix test for "ab_test." does not match
        /// these keys.
        /// </summary>
        public const string AB_TEST_NON_BOOLEAN_DAILY_CALENDAR = "ab_test_non_boolean.daily_calendar";
        public const string DAILY_CALENDAR_MIN_LEVEL = "daily_calendar_min_level";
        public const string AUTO_SHOW_DAILY_CALENDAR = "auto_show_daily_calendar";
        
        public const string AB_TEST_FTUE_EVENTS = "ab_test.ftue_events";
        public const string AB_TEST_MILESTONE_SILVER_BOX = "ab_test.milestone_silver_box";

        public const string AB_TEST_APP_STORE_RATING_FILTER = "ab_test.app_store_rating_filter";
        public const string BASE_STAGE_INDEX_TO_START_SCALING = "base_stage_index_to_start_scaling";
        /// <summary>
        /// The target_blaster extra-lives keys are distinct from the unprefixed
        /// EXTRA_LIVES_PER_QUESTION and EXTRA_LIVES_PER_GAME further down; each of the four has its
        /// own Value.
        /// </summary>
        public const string TARGET_BLASTER_EXTRA_LIVES_PER_GAME = "target_blaster.extra_lives_per_game";
        public const string TARGET_BLASTER_EXTRA_LIVES_PER_QUESTION = "target_blaster.extra_lives_per_question";
        public const string TARGET_BLASTER_RESET_TIER_ON_LOSS = "target_blaster.reset_tier_on_loss";
        public const string TARGET_BLASTER_RESET_REWARDS_ON_LOSS = "target_blaster.reset_rewards_on_loss";
        public const string TARGET_BLASTER_FINAL_TIER_COMPLETE_BEHAVIOUR = "target_blaster.final_tier_complete_behaviour";
        public const string TARGET_BLASTER_STREAK_SAVER_ENABLED = "target_blaster.streak_saver_enabled";

        public const string AB_TEST_LTO_ASSET_BUNDLE = "ab_test.lto_asset_bundle";
        public const string USE_HUS_WIN_RATE_FOR_JOURNEY_MODE = "use_hus_win_rate_for_journey_mode";
        public const string SHOW_LTO_BANNER_STICKERS = "show_lto_banner_stickers";
        public const string AB_TEST_NON_BOOLEAN_HOST_PORTRAIT = "ab_test_non_boolean.host_portrait";
        public const string SHOW_ALL_LT_EXPERTS_IN_SECTION = "show_all_lt_experts_in_section";
        public const string AB_TEST_AUTO_LTO_POPUP = "ab_test.auto_lto_popup";
        public const string AB_TEST_AESTHETIC_REWARDS = "ab_test.aesthetic_rewards";
        /// <summary>
        /// The ai_min_level keys go one dotted level down, e.g. "ai_min_level.hat", while the two
        /// ai_aesthetic_chance keys use underscores only.
        /// </summary>
        public const string AI_AESTHETIC_CHANCE_BASE = "ai_aesthetic_chance_base";
        public const string AI_AESTHETIC_CHANCE_MOD = "ai_aesthetic_chance_mod";
        public const string AI_MIN_LEVEL_HAT = "ai_min_level.hat";
        public const string AI_MIN_LEVEL_FRAME = "ai_min_level.frame";
        public const string AI_MIN_LEVEL_STAMP = "ai_min_level.stamp";

        public const string ALLOW_MILESTONE_MAKER_DURING_PVP = "allow_milestone_maker_during_pvp";
        public const string NUM_MILESTONE_MAKERS_PER_GAME = "num_milestone_makers_per_game";
        public const string AB_TEST_MILESTONE_MAKER = "ab_test.milestone_maker";
        public const string ALWAYS_SHOW_MINISTORE_FOR_POWERUP_IMPULSE_PURCHASE = "always_show_ministore_for_powerup_impulse_purchase";

        /// <summary>
        /// The rivals_event group nests up to three dotted levels, e.g.
        /// "rivals_event.ai.score.min_mod", and each constant name flattens every dot to "_".
        /// </summary>
        public const string RIVALS_EVENT_TEAM_COLOR = "rivals_event.team_color";
        public const string RIVALS_EVENT_FAKE_OPPONENT_MAX_LEVEL_MODIFIER = "rivals_event.fake_opponent.max_level_modifier";
        public const string RIVALS_EVENT_FAKE_OPPONENT_MAX_LEVEL_DISTANCE = "rivals_event.fake_opponent.max_level_distance";
        public const string RIVALS_EVENT_TARGET_SCORE_MIN_MODIFIER = "rivals_event.target_score.min_modifier";
        public const string RIVALS_EVENT_TARGET_SCORE_MAX_MODIFIER = "rivals_event.target_score.max_modifier";
        public const string RIVALS_EVENT_TARGET_SCORE_WIN_RATE_DELTA_OFFSET = "rivals_event.target_score.win_rate_delta_offset";
        public const string RIVALS_EVENT_AI_SCORE_MIN_MOD = "rivals_event.ai.score.min_mod";
        public const string RIVALS_EVENT_AI_SCORE_MAX_MOD = "rivals_event.ai.score.max_mod";
        public const string RIVALS_EVENT_AI_LOSS_RATE_MIN_MOD = "rivals_event.ai.loss_rate.min_mod";
        public const string RIVALS_EVENT_AI_LOSS_RATE_MAX_MOD = "rivals_event.ai.loss_rate.max_mod";
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_MIN_MOD = "rivals_event.ai.score_post_time.min_mod";
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_MAX_MOD = "rivals_event.ai.score_post_time.max_mod";


        /// <summary>
        /// These four keys cover earliest and latest bounds, each both before the end time and
        /// after the start time; all four hold minute counts as plain text with no link between
        /// them.
        /// </summary>
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_EARLIEST_ALLOWABLE_MINS_BEFORE_END_TIME_TO_POST_LAST_SCORE = "rivals_event.ai.score_post_time.earliest_allowable_mins_before_end_time_to_post_last_score";
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_LATEST_ALLOWABLE_MINS_BEFORE_END_TIME_TO_POST_LAST_SCORE = "rivals_event.ai.score_post_time.latest_allowable_mins_before_end_time_to_post_last_score";
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_EARLIEST_ALLOWABLE_MINS_AFTER_START_TIME_TO_POST_FIRST_SCORE = "rivals_event.ai.score_post_time.earliest_allowable_mins_after_start_time_to_post_first_score";
        public const string RIVALS_EVENT_AI_SCORE_POST_TIME_LATEST_ALLOWABLE_MINS_AFTER_START_TIME_TO_POST_FIRST_SCORE = "rivals_event.ai.score_post_time.latest_allowable_mins_after_start_time_to_post_first_score";

        public const string AB_TEST_EXPERT_ITEM = "ab_test.expert_item";

        /// <summary>
        /// These keys start without any group prefix, while PLAYER_STATS_GLOBAL_RTP_DEFAULT below
        /// begins with "player_stats.".
        /// </summary>
        public const string TARGET_STAGE_RTP = "target_stage_rtp";
        public const string RTP_MODIFIER = "rtp_modifier";
        public const string FLAT_GEM_COST_PER_HUS_GAME = "flat_gem_cost_per_hus_game";
        public const string POWERUP_IMPULSE_GEM_PERCENTAGE_TO_RTP = "powerup_impulse_gem_percentage_to_rtp";

        public const string AB_TEST_USE_GLOBAL_RTP_FOR_PVP_AI = "ab_test.use_global_rtp_for_pvp_ai";
        public const string PLAYER_STATS_GLOBAL_RTP_DEFAULT = "player_stats.global_rtp_default";

        public const string ALLOW_REPLAY_ON_INSUFFICIENT_COINS = "allow_replay_on_insufficient_coins";

        public const string SHOP_EVENT_ENABLE_COST_SCALER = "shop_event.enable_cost_scaler";

        public const string EXTRA_LIVES_PER_QUESTION = "extra_lives_per_question";
        public const string EXTRA_LIVES_PER_GAME = "extra_lives_per_game";

        public const string QUESTION_SWAP_EXTRA_LIFE_QUESTION_COUNT_RESET = "question_swap_extra_life_question_count_reset";



        public const string AB_TEST_VIP = "ab_test.vip";
        /// <summary>
        /// The key text begins "vip.vip_", which is why the constant name repeats VIP:
        /// "vip.vip_purchase_enabled" flattens to VIP_VIP_PURCHASE_ENABLED.
        /// </summary>
        public const string VIP_VIP_PURCHASE_ENABLED = "vip.vip_purchase_enabled";
        public const string VIP_ALLOW_PERKS_WHILE_OFFLINE = "vip.allow_perks_while_offline";
        public const string VIP_FREE_TRIAL_AVAILABLE = "vip.free_trial_available";
        public const string VIP_UPSELL_RETRIGGER_TIME_MINUTES = "vip.upsell_retrigger_time_minutes";
        /// <summary>
        /// This key has three dotted levels, so its constant name flattens each level in turn into
        /// one long underscore name.
        /// </summary>
        public const string VIP_SIMPLE_VIP_FREE_TRIAL_PRODUCT_VIP_PRODUCT_REFERENCE = "vip.simple_vip.free_trial_product.vip_product_reference";
        public const string VIP_SIMPLE_VIP_PAID_PRODUCT_PURCHASE_REFERENCE = "vip.simple_vip.paid_product.purchase_reference";


        public const string PERCENTAGES_BY_LOWEST_BASE = "percentages_by_lowest_base";
        public const string AB_TEST_FREE_BOX_STREAK = "ab_test.free_box_streak";
        public const string ENABLE_RIGGED_TOW = "enable_rigged_tow";

        public const string ENABLE_SKEWED_TOW_SCORE_FORMULA = "enable_skewed_tow_score_formula";

        public const string AB_TEST_EXPERT_COOLDOWN_RUSH_WITH_GEM = "ab_test.expert_cooldown_rush_with_gem";
        public const string REWARDED_AD_EXPERT_COOLDOWN_TIME_MINUTES = "rewarded_ad_expert_cooldown_time_minutes";

        public const string REPEATABLE_EVENT_REWARD_SCALER = "repeatable_event_reward_scaler";
        public const string REPEATABLE_EVENT_REQUIREMENT_SCALER = "repeatable_event_requirement_scaler";

        /// <summary>
        /// The event_ending_modal keys count in minutes ("_mins"), unlike the seconds-based
        /// notification keys near the top.
        /// </summary>
        public const string AB_TEST_EVENT_ENDING_MODALS = "ab_test.event_ending_modals";
        public const string EVENT_ENDING_MODAL_TRIGGER_TIME_MINS = "event_ending_modal.trigger_time_mins";
        public const string EVENT_ENDING_MODAL_MIN_EVENT_TIME_MINS = "event_ending_modal.min_event_time_mins";
        public const string EVENT_ENDING_MODAL_COOLDOWN_MINS = "event_ending_modal.cooldown_mins";

        /// <summary>
        /// The past and future windows use minutes, and the two MAX_ keys below cap counts; all
        /// four are separate keys holding text.
        /// </summary>
        public const string UPCOMING_EVENTS_MAX_MINS_IN_FUTURE_TO_SHOW = "upcoming_events_max_mins_in_future_to_show";
        public const string ENDED_EVENTS_MAX_MINS_IN_PAST_TO_SHOW = "ended_events_max_mins_in_past_to_show";
        public const string MAX_UPCOMING_EVENTS_TO_SHOW = "max_upcoming_events_to_show";
        public const string MAX_ENDED_EVENTS_TO_SHOW = "max_ended_events_to_show";

        public const string TRIGGER_COLLECTION_EVENT_INFO_ON_FIRST_ENTER = "trigger_collection_event_info_on_first_enter";


        public const string AB_TEST_LIFELINE_COST_BY_LADDER_TIER = "ab_test.lifeline_cost_by_ladder_tier";

        public const string AB_TEST_LIFELINE_COST_BY_USAGE = "ab_test.lifeline_cost_by_usage";

        public const string STORE_BADGE_MIN_LEVEL = "store_badge_min_level";

        public const string EVENT_STARTING_NOTIFICATION_MAX_HOURS_TO_SCHEDULE_AHEAD_FOR = "event_starting_notification.max_hours_to_schedule_ahead_for";

        public const string AB_TEST_PURCHASABLE_AR = "ab_test.purchasable_ar";
        public const string AB_TEST_RIGGED_BOXES = "ab_test.rigged_boxes";

        public const string AB_TEST_OUT_OF_COINS_W_FREE_BOX = "ab_test.out_of_coins_w_free_box";


        public const string AB_TEST_FTUE_LEAGUES = "ab_test.ftue_leagues";
        public const string LEAGUE_ENROLL_CUTOFF_MINS = "league_enroll_cutoff_mins";

        /// <summary>
        /// Each language has its own date-format key, "mailbox_date_format.en" and ".de", so a
        /// further language would need a further key; the format text itself lives in Value.
        /// </summary>
        public const string MAILBOX_DATE_FORMAT_EN = "mailbox_date_format.en";
        public const string MAILBOX_DATE_FORMAT_DE = "mailbox_date_format.de";

        public const string GIFTBOX_UPGRADE_MIN_LEVEL = "giftbox_upgrade_min_level";

        public const string AB_TEST_GIFTBOX_UPGRADE = "ab_test.giftbox_upgrade";
        public const string AB_TEST_BOX_EXTRA_CARD = "ab_test.box_extra_card";
        /// <summary>
        /// The box_extra_card keys share a dotted prefix with each other but not with
        /// AB_TEST_BOX_EXTRA_CARD ("ab_test.box_extra_card") above.
        /// </summary>
        public const string BOX_EXTRA_CARD_MIN_LEVEL = "box_extra_card.min_level";
        public const string BOX_EXTRA_CARD_IMPULSE_PURCHASE_ENABLED = "box_extra_card.impulse_purchase_enabled";
        public const string BOX_EXTRA_CARD_REWARDED_AD_ENABLED = "box_extra_card.rewarded_ad_enabled";
        public const string BOX_EXTRA_CARD_ALLOW_DRAWS_IF_INELIGIBLE_FOR_REWARDED_AD= "box_extra_card.allow_draws_if_ineligible_for_rewarded_ad";

        public const string AB_TEST_FLASH_EVENT_DISCOUNT_DAYS = "ab_test.flash_event_discount_days";
        public const string AB_TEST_EVENT_TAB = "ab_test.event_tab";
        public const string EVENTS_UNLOCK_SCREEN_MIN_LEVEL = "events_unlock_screen_min_level";

        public const string AB_TEST_REWARDED_AD_GOAL = "ab_test.rewarded_ad_goal";
        public const string REWARDED_AD_GOAL_SPEND_RESTRICTED = "rewarded_ad_goal_spend_restricted";
        public const string REWARDED_AD_RESULTS_XP_MULTIPLIER = "rewarded_ad_results_xp_multiplier";
        public const string REWARDED_AD_RESULTS_COIN_MULTIPLIER = "rewarded_ad_results_coin_multiplier";
        public const string REWARDED_AD_RESULTS_EVENT_MULTIPLIER = "rewarded_ad_results_event_multiplier";

        public const string AB_TEST_NON_BOOLEAN_IAP_SHORT_STORE = "ab_test_non_boolean.iap_short_store";

        public const string AB_TEST_GIFTBOX_GRIND = "ab_test.giftbox_grind";
        /// <summary>
        /// The key text keeps "HUS" in capitals, "giftbox_grind.HUS_only", unlike the lowercase
        /// keys around it; the constant name writes it as "__H_U_S", so the name and text differ
        /// here.
        /// </summary>
        public const string GIFTBOX_GRIND__H_U_S_ONLY = "giftbox_grind.HUS_only";
        public const string GIFTBOX_GRIND_PROGRESS_REQUIRED = "giftbox_grind.progress_required";
        public const string GIFTBOX_GRIND_COOLDOWN_MINUTES = "giftbox_grind.cooldown_minutes";
        public const string GIFTBOX_GRIND_COOLDOWN_ON_SPAWN = "giftbox_grind.cooldown_on_spawn";

        public const string AB_TEST_VIP_TARGETED_MODALS = "ab_test.vip_targeted_modals";
        public const string GLOBAL_VIP_UPSELL_COOLDOWN_MINS = "global_vip_upsell_cooldown_mins";

        public const string AB_TEST_STAGE_UNLOCK_REWARDS = "ab_test.stage_unlock_rewards";
        public const string NUM_STAGE_WELCOME_REWARDS_TO_DISPLAY = "num_stage_welcome_rewards_to_display";

        /// <summary>
        /// Another multi-level dotted key; its constant name flattens each of its three dots into
        /// an underscore.
        /// </summary>
        public const string VIP_TARGETED_MESSAGING_MILESTONE_AT_SILVER_MIN_TIERS_TO_DROP_DOWN_TO_TRIGGER = "vip_targeted_messaging.milestone_at_silver.min_tiers_to_drop_down_to_trigger";

        public const string MAX_NUM_FINIGACHA_MACHINES_TO_REMEMBER = "max_num_finigacha_machines_to_remember";

        public const string VIP_STORE_LTO_SECTION_AD_FREE_BANNER = "vip.store_lto_section.ad_free_banner";

        public const string AB_TEST_LEVEL_UP_MODAL = "ab_test.level_up_modal";

        public const string LTO_ROUNDING_INTERNVAL_MINUTES = "lto_rounding_internval_minutes";

        public const string AB_TEST_ACCURATE_DIFFICULTY = "ab_test.accurate_difficulty";
        public const string AB_TEST_AD_THEATRE = "ab_test.ad_theatre";


        /// <summary>
        /// Being readonly, Reference can be assigned in C# only by a constructor; the attribute
        /// tags it with the lowercase name "reference", unlike the member's capitalised name.
        /// </summary>
        [JsonAlias("reference", false)]
        public readonly string Reference;

        /// <summary>
        /// Leaves both Reference and Value at null, so an instance made this way has no key until
        /// something else sets it; Value can still be set later through its setter.
        /// </summary>
        public Settings() { }

        /// <summary>
        /// Stores both arguments as given with no checks: null, an empty string or a key not among
        /// the constants above are all kept. For example, new Settings("energy_max", "5") holds the
        /// text "5", not a number.
        /// </summary>
        public Settings(string reference, string value)
        {
            // This is the only shown place that assigns the readonly field, so here the key is
            // fixed for the instance's lifetime.
            Reference = reference;
            Value = value;
        }

        /// <summary>
        /// An auto-property with a public setter, tagged "value" like Reference is tagged
        /// "reference"; it holds the setting's raw text and is not tied to any constant or type.
        /// </summary>
        [JsonAlias("value", false)]
        public string Value { get; set; }

    }
}
