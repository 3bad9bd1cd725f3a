/*
 * Holds calendar data: a date, a day-group id and default rewards, with an event-point override.
 * DayGroup finds the CalendarDay entries that share the group id. GetRewardByDayNumber returns a
 * matching day's reward or falls back to the calendar default, and DailyCalendarHelper chooses
 * between the normal and override reward at both levels.
 */
using VelrilixServices.LitJson;
using System.Collections.Generic;
using System;

namespace Model {
    public class Calendar {
        [JsonAlias("reference")]
        public readonly string Reference;
        [JsonAlias("date")]
        public DateTime Date { get; set; }
        [JsonAlias("day_group_id")]
        public string DayGroupId { get; set; }
        [JsonIgnore]
        public List<CalendarDay> DayGroup {
            get {
                return CalendarDayStore.All(day => day.DayGroupId == DayGroupId);
            }
        }
        [JsonAlias("default_reward")]
        public ItemAmountWithData DefaultReward { get; set; }
        [JsonAlias("override_event_point_default_reward")]
        public ItemAmountWithData OverrideEventPointDefaultReward { get; set; }

        [JsonIgnore]
        public bool IsDefaultCalendar {
            // True when Date was never set away from default(DateTime).
            get { return Date == default(DateTime); }
        }

        public Calendar() { }
        public Calendar(
                string reference,
                DateTime date,
                string dayGroupId,
                ItemAmountWithData defaultReward,
                ItemAmountWithData overrideEventPointDefaultReward
        ) {
            Reference = reference;
            Date = date;
            DayGroupId = dayGroupId;
            DefaultReward = defaultReward;
            OverrideEventPointDefaultReward = overrideEventPointDefaultReward;
        }

        /// <summary>
        /// DailyCalendarHelper chooses between DefaultReward and the event-point override.
        /// </summary>
        public ItemAmountWithData GetCorrectDefaultReward() {
            return DailyCalendarHelper.ChooseCorrectRewardBasedOnCircumstances(DefaultReward, OverrideEventPointDefaultReward);
        }

        /// <summary>
        /// Numbers up to 0 give the default. With a 7-day group, day 3 returns the reward of the
        /// day whose Day is 3, or the default if no day has that number. Day 8 exceeds the count
        /// and gives the default. Day numbers are only matched up to the group's count.
        /// </summary>
        public ItemAmountWithData GetRewardByDayNumber(int dayNumber) {
            if (dayNumber <= 0)
                return GetCorrectDefaultReward();

            if (dayNumber <= DayGroup.Count) {
                var dayInCalendar = DayGroup.Find(day => day.Day == dayNumber);
                if (dayInCalendar == null)
                    return GetCorrectDefaultReward();

                return dayInCalendar.GetCorrectReward();
            }

            return GetCorrectDefaultReward();
        }
    }
}
