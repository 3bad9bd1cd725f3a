/*
 * Leaderboard definition read from JSON, with a type, objective, end time, interval in minutes and
 * ranked rewards. RewardForRank maps a 1-based rank onto the Rewards array. GetSendableLeaderboard
 * turns the definition into a LeaderboardManager.Leaderboard. For TIME boards with a positive
 * interval, it rolls the end time past the current time and adds the count of elapsed intervals to
 * the name. Other boards pass Reference, together with EndTime or Interval, unchanged.
 */
using System;
using ModestTree.Util;
using VelrilixServices.LitJson;

namespace Model
{
    public class Leaderboard
    {
        public enum FetchGroups
        {
            None,
            Regular,
            MillionDollarWinners
        }

        public Leaderboard()
        {
        }

        public Leaderboard(
            string reference,
            string type,
            string objective,
            DateTime endTime,
            int interval,
            ItemAmountWithData[] rewards,
            string name,
            bool entityIsUserId,
            FetchGroups fetchGroup)
        {
            Reference = reference;
            Type = type;
            Objective = objective;
            EndTime = endTime;
            Interval = interval;
            Rewards = rewards;
            Name = name;
            EntityIsUserId = entityIsUserId;
            FetchGroup = fetchGroup;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("type", false)]
        public readonly string Type;

        [JsonAlias("objective", false)]
        public readonly string Objective;

        [JsonAlias("end_time", false)]
        public DateTime EndTime { get; set; }

        [JsonAlias("interval", false)]
        public readonly int Interval;

        [JsonAlias("rewards", false)]
        public readonly ItemAmountWithData[] Rewards;

        [JsonAlias("name", false)]
        public readonly string Name;

        [JsonAlias("entity_is_user_id", false)]
        public readonly bool EntityIsUserId;

        [JsonAlias("fetch_group", false)] 
        public readonly FetchGroups FetchGroup;

        /// <summary>
        /// Ranks start at 1: rank 1 returns Rewards[0], and any rank above the array length returns
        /// null.
        /// </summary>
        public ItemAmountWithData RewardForRank(int rank)
        {
            if (rank > Rewards.Length)
            {
                return null;
            }

            return Rewards[rank - 1];
        }

        public LeaderboardManager.Leaderboard GetSendableLeaderboard(string shardId = "shard_1")
        {
            long endTie;
            string name;

            if (Type == "TIME")
            {
                if (Interval > 0)
                {
                    var endTime = EndTime;
                    var numIntervals = 0;
                    if (endTime < SystemTime.Now)
                    {
                        // Example: Interval 60 and EndTime 150 minutes ago gives 150 / 60 + 1 = 3
                        // intervals, moving the end 180 minutes forward to 30 minutes from now.
                        // The cast happens before the division, so only whole intervals count.
                        numIntervals = (int)(SystemTime.Now - endTime).TotalMinutes / Interval + 1;
                        endTime = endTime.AddMinutes(numIntervals * Interval);
                    }
                    // While the end time is still ahead numIntervals stays 0, so the name is
                    // Reference followed by "-0".
                    name = string.Join("-", new[] { Reference, numIntervals.ToString() } );
                    endTie = endTime.SecondsSinceEpoch();
                }
                else
                {
                    name = Reference;
                    endTie = EndTime.SecondsSinceEpoch();
                }
            }
            else
            {
                name = Reference;
                // For non-TIME boards the interval itself is sent in the end-time slot.
                endTie = Interval;
            }

            return new LeaderboardManager.Leaderboard(name, Type, shardId, endTie);
        }
    }
}
