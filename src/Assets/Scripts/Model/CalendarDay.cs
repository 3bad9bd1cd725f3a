/*
 * Holds one day's rewards within a calendar day group. Calendar.GetRewardByDayNumber finds it by
 * Day among days sharing its DayGroupId. GetCorrectReward has DailyCalendarHelper choose between
 * the default and the event-point override.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class CalendarDay {
        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("day_group_id")]
        public readonly string DayGroupId;
        /// <summary>
        /// Matched against the day number passed to Calendar.GetRewardByDayNumber.
        /// </summary>
        [JsonAlias("day")]
        public readonly int Day;
        [JsonAlias("default_reward")]
        public ItemAmountWithData DefaultReward { get; set; }
        [JsonAlias("override_event_point_reward")]
        public ItemAmountWithData OverrideEventPointReward { get; set; }

        public CalendarDay() { }
        public CalendarDay(
            string reference,
            string dayGroupId,
            int day,
            ItemAmountWithData defaultReward,
            ItemAmountWithData overrideEventPointReward
        ) {
            Reference = reference;
            DayGroupId = dayGroupId;
            Day = day;
            DefaultReward = defaultReward;
            OverrideEventPointReward = overrideEventPointReward;
        }

        public ItemAmountWithData GetCorrectReward() {
            return DailyCalendarHelper.ChooseCorrectRewardBasedOnCircumstances(DefaultReward, OverrideEventPointReward);
        }
    }
}
