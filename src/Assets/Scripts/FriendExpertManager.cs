/*
 * Tracks which of the player's social friends can be called on as a subject expert and orders them
 * for display. Load reads two persisted dictionaries that share string slot keys: one maps a slot
 * to the friend id last used there, the other to the time of that use. Load must run before any
 * other member, because FriendExperts and both dictionaries are null until then. UpdateFriendStats
 * fills FriendExperts from FriendManager and asks each entry to fetch remote stats, whose callback
 * sets its star ratings. Each FriendExpertInfo derives its state from those stats, its last login,
 * the settings store and its last use, which it reads back through GetLastTimeFriendExpertUsed;
 * MarkUsed records a use in the friend's own slot, a free one or the oldest one.
 */
using System;
using System.Collections.Generic;
using Model;
//using Model.Question;
//using Model.Stage;

public static class FriendExpertManager
{

    /// <summary>
    /// Cap on use-history slots; slot keys run from "0" to "49" because GetNextAvailableIndex
    /// creates them from the current count.
    /// </summary>
    private const int ENTRY_LIMIT = 50;
    /// <summary>
    /// Slot key to friend id. An empty string marks a free slot, and usedTimeStamps holds the time
    /// of use under the same key.
    /// </summary>
    private static PlayerDataDictionary<string, string> usedIds;
    private static PlayerDataDictionary<string, DateTime> usedTimeStamps;

    /// <summary>
    /// Keyed by friend id. Load replaces it with an empty dictionary, and only UpdateFriendStats
    /// adds entries.
    /// </summary>
    public static Dictionary<string, FriendExpertInfo> FriendExperts { get; private set; }
    /// <summary>
    /// Counts friends whose State is Available right now; State is recomputed on each read, so the
    /// count can change as time passes without any call.
    /// </summary>
    public static int AvailableCount
    {
        get
        {

            var result = 0;
            foreach (var friendExpert in FriendExperts.Values)
            {
                if (friendExpert.State == FriendExpertState.Available)
                {
                    result++;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Counts every friend that is not Unavailable, so Available, Cooldown and UnTagged friends all
    /// count.
    /// </summary>
    public static int Count
    {
        get
        {

            var result = 0;
            foreach (var friendExpert in FriendExperts.Values)
            {
                if (friendExpert.State != FriendExpertState.Unavailable)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public static bool Loaded { get; private set; }

    /// <summary>
    /// Does nothing if already loaded unless force is set; a forced load also empties
    /// FriendExperts, so UpdateFriendStats has to run again.
    /// </summary>
    public static void Load(bool force = false)
    {
        if (Loaded && !force)
        {
            return;
        }

        // Settings are loaded first because FriendExpertInfo.State reads its offline and cooldown
        // limits from SettingsStore.
        SettingsStore.Load();
        // Falls back to a new empty dictionary bound to the same key when nothing is stored yet.
        usedIds = PlayerData.Read<PlayerDataDictionary<string, string>>("friend_expert_use_ids",
            new PlayerDataDictionary<string, string>("friend_expert_use_ids"));
        usedTimeStamps = PlayerData.Read<PlayerDataDictionary<string, DateTime>>("friend_expert_use_timestamps",
            new PlayerDataDictionary<string, DateTime>("friend_expert_use_timestamps"));
        FriendExperts = new Dictionary<string, FriendExpertInfo>();
        Loaded = true;
    }

    public static void Unload()
    {
        usedTimeStamps = null;
        Loaded = false;
    }

    /// <summary>
    /// Does nothing unless the phone_friend_expert A/B test is active. Entries for friends that
    /// FriendManager no longer returns are kept.
    /// </summary>
    public static void UpdateFriendStats()
    {
        if (!ABTests.IsActive("phone_friend_expert"))
        {
            return;
        }

        // Existing entries refetch here; new ones added below fetch in their constructor, so each
        // friend gets one request per call.
        foreach (var keyValuePair in FriendExperts)
        {
            keyValuePair.Value.FetchStats(keyValuePair.Key);
        }

        FriendManager.GetFriends().ForEach((FriendManager.SocialFriend friend) =>
        {
            if (!FriendExperts.ContainsKey(friend.Id))
            {
                FriendExperts.Add(friend.Id, new FriendExpertInfo(friend.Id));
            }
        });
    }

    /// <summary>
    /// Returns a new list with Available friends first, then Cooldown, UnTagged and Unavailable,
    /// following the enum's declared order.
    /// </summary>
    public static List<FriendExpertInfo> SortedFriendExperts(Question.SubjectType subjectType)
    {
        var result = new List<FriendExpertInfo>(FriendExperts.Values);
        result.Sort((FriendExpertInfo friend1, FriendExpertInfo friend2) =>
        {
            // Subtracting the enum values puts the lower value first; for example, Available (0)
            // minus Cooldown (1) gives -1.
            if (friend1.State != friend2.State)
            {
                return friend1.State - friend2.State;
            }
            switch (friend1.State)
            {
                case FriendExpertState.UnTagged:
                case FriendExpertState.Unavailable:
                    return SortByLastLogin(friend1, friend2);
                // Among cooling-down friends, the one used earliest comes first, which is the one
                // whose cooldown ends soonest.
                case FriendExpertState.Cooldown:
                    return SortByCooldownRemaining(friend1, friend2);
                // Sorts by stars in the asked subject, highest first, then by total stars, then by
                // most recent login; 4 stars in the subject beats 3 whatever the totals. The
                // indexer is only used here because an Available friend always has stats set.
                case FriendExpertState.Available:
                    if (friend1[subjectType] != friend2[subjectType])
                    {
                        return -(friend1[subjectType] - friend2[subjectType]);
                    }
                    if (friend1.TotalStars != friend2.TotalStars)
                    {
                        return -(friend1.TotalStars - friend2.TotalStars);
                    }
                    return SortByLastLogin(friend1, friend2);
            }
            return 0;
        });
        return result;
    }

    /// <summary>
    /// Stores the use under the friend's existing slot when there is one; otherwise it uses a slot
    /// from GetNextAvailableIndex, which may evict the oldest record.
    /// </summary>
    public static void MarkFriendExpertUsed(string friendId, DateTime when)
    {
        string index;
        var existingIndex = GetFriendExpertIndex(friendId);
        if (string.IsNullOrEmpty(existingIndex))
        {
            index = GetNextAvailableIndex();
        }
        else
        {
            index = existingIndex;
        }

        // Both dictionaries are written under the same key so GetLastTimeFriendExpertUsed can find
        // the time from the id's slot.
        usedIds[index] = friendId;
        usedIds.Write();
        usedTimeStamps[index] = when;
        usedTimeStamps.Write();
    }

    /// <summary>
    /// Returns default(DateTime), the minimum value, for a friend never used, so State treats them
    /// as neither UnTagged nor on cooldown.
    /// </summary>
    public static DateTime GetLastTimeFriendExpertUsed(string friendId)
    {
        var index = GetFriendExpertIndex(friendId);
        return !string.IsNullOrEmpty(index) ? usedTimeStamps[index] : default(DateTime);
    }
    
    /// <summary>
    /// Blanks every friend id but keeps the keys and timestamps, so the slots count as free for
    /// GetNextAvailableIndex and earlier friends are no longer found by GetFriendExpertIndex.
    /// </summary>
    public static void ClearFriendExpertUseHistory()
    {
        var keys = new List<string>(usedIds.Keys);
        foreach (var key in keys)
        {
            usedIds[key] = string.Empty;
        }

    }

    /// <summary>
    /// Puts the later login first: a positive tick difference means friend1 logged in more
    /// recently, so it returns -1.
    /// </summary>
    private static int SortByLastLogin(FriendExpertInfo friend1, FriendExpertInfo friend2)
    {
        //I think this can return 0 so can't just do if less than 0 sort else sort
        var compareTo = (friend1.LastLoginTime - friend2.LastLoginTime).Ticks;
        if (compareTo == 0)
        {
            return 0;
        }

        if (compareTo > 0)
        {
            return -1;
        }

        return 1;
    }

    /// <summary>
    /// Puts the earlier last use first, the opposite direction to SortByLastLogin.
    /// </summary>
    private static int SortByCooldownRemaining(FriendExpertInfo friend1, FriendExpertInfo friend2)
    {
        var compareTo = (friend1.LastTimeUsed - friend2.LastTimeUsed).Ticks;
        if (compareTo == 0)
        {
            return 0;
        }

        if (compareTo > 0)
        {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// Scans the slots in turn and returns the first key holding friendId, or null when the friend
    /// has no slot.
    /// </summary>
    private static string GetFriendExpertIndex(string friendId)
    {
        foreach (var index in usedIds.Keys)
        {
            if (usedIds[index] == friendId)
            {
                return index;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a slot in three steps: a new key while fewer than ENTRY_LIMIT exist, then the
    /// lowest-numbered blank slot, then the occupied slot with the oldest timestamp.
    /// </summary>
    private static string GetNextAvailableIndex()
    {
        // With 3 slots in use the new key is "3"; keys stay contiguous because slots are never
        // removed.
        if (usedIds.Count < ENTRY_LIMIT)
        {
            return usedIds.Count.ToString();
        }

        for (var i = 0; i < ENTRY_LIMIT; i++)
        {
            var iString = i.ToString();
            if (string.IsNullOrEmpty(usedIds[iString]))
            {
                return iString;
            }
        }

        // All fifty slots hold ids at this point. If slot "7" has the earliest time, it is the one
        // chosen.
        string result = null;
        var usedTimeKeys = new List<string>(usedTimeStamps.Keys);
        foreach (var usedTimeKey in usedTimeKeys)
        {
            if (string.IsNullOrEmpty(usedIds[usedTimeKey]))
            {
                continue;
            }

            if (string.IsNullOrEmpty(result) || usedTimeStamps[usedTimeKey] < usedTimeStamps[result])
            {
                result = usedTimeKey;
            }
        }

        // The slot is blanked and saved now; the caller writes the new id and time into it right
        // after.
        usedIds[result] = string.Empty;
        usedIds.Write();

        return result;

    }

    /// <summary>
    /// Order matters: SortedFriendExperts sorts by these underlying values, so Available sorts
    /// first and Unavailable last.
    /// </summary>
    public enum FriendExpertState
    {
        Available,
        Cooldown,
        UnTagged, 
        Unavailable
    }

    /// <summary>
    /// Holds one friend's star rating per subject and their last login, and works out their expert
    /// state on demand.
    /// </summary>
    public class FriendExpertInfo
    {
        public readonly string UserId;

        /// <summary>
        /// Stars from 0 to 5 per subject. It stays null until stats arrive, and State reports that
        /// as Unavailable.
        /// </summary>
        private Dictionary<Question.SubjectType, int> stats;

        public FriendExpertInfo(string userId)
        {
            UserId = userId;
            FetchStats(userId);
        }

        /// <summary>
        /// Sets the stats directly from an existing PlayerStats instead of requesting them.
        /// </summary>
        public FriendExpertInfo(string userId, PlayerStats playerStats)
        {
            UserId = userId;
            Stats = playerStats;
        }

        public int TotalStars { get; private set; }

        public DateTime LastLoginTime { get; private set; }

        /// <summary>
        /// Read from the manager's persisted use history on each access, not cached.
        /// </summary>
        public DateTime LastTimeUsed
        {
            get
            {
                return FriendExpertManager.GetLastTimeFriendExpertUsed(UserId);
            }
        }

        /// <summary>
        /// The checks run in this order and the first match wins. With cooldown_hours at 24, a
        /// friend used 10 hours ago who logged in after that use is Cooldown, while one used after
        /// their last login is UnTagged whatever the time.
        /// </summary>
        public FriendExpertState State
        {
            get
            {

                if (stats == null)
                {
                    return FriendExpertState.Unavailable;
                }
                // TimeSpan.Days counts whole days only, so 3 days and 23 hours offline counts as
                // 3.
                if ((SystemTime.Now - LastLoginTime).Days > SettingsStore.GetInt("friend_expert.days_offline_until_unavailable"))
                {
                    return FriendExpertState.Unavailable;
                }

                // A use recorded after the friend's last login gives UnTagged before the cooldown
                // is considered.
                if (LastTimeUsed > LastLoginTime)
                {
                    return FriendExpertState.UnTagged;
                }

                if (SystemTime.Now - LastTimeUsed < new TimeSpan(SettingsStore.GetInt("friend_expert.cooldown_hours"), 0, 0))
                {
                    return FriendExpertState.Cooldown;
                }

                return FriendExpertState.Available;
            }
        }

        /// <summary>
        /// A null value is ignored and the previous stats are kept. Each of the eight subject
        /// correct rates becomes 0 to 5 stars, so TotalStars ranges from 0 to 40.
        /// </summary>
        public PlayerStats Stats
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                LastLoginTime = value.LastLoginTime;
                stats = new Dictionary<Question.SubjectType, int>();
                TotalStars = 0;
                var starCount = InterpretSubjectCorrectRateAsStars(value.LifestyleQuestionsCorrectRate);
                stats[Question.SubjectType.Lifestyle] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.EntertainmentQuestionsCorrectRate);
                stats[Question.SubjectType.Entertainment] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.LanguageQuestionsCorrectRate);
                stats[Question.SubjectType.Language] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.ScienceQuestionsCorrectRate);
                stats[Question.SubjectType.Science] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.SportsAndHobbiesQuestionsCorrectRate);
                stats[Question.SubjectType.SportsAndHobbies] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.ArtsAndLiteratureQuestionsCorrectRate);
                stats[Question.SubjectType.ArtsAndLiterature] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.GeographyQuestionsCorrectRate);
                stats[Question.SubjectType.Geography] = starCount;
                TotalStars += starCount;
                starCount = InterpretSubjectCorrectRateAsStars(value.HistoryQuestionsCorrectRate);
                stats[Question.SubjectType.History] = starCount;
                TotalStars += starCount;
            }
        }

        /// <summary>
        /// Throws if stats have not arrived yet, since the dictionary is still null.
        /// </summary>
        public int this[Question.SubjectType subject]
        {
            get
            {
                return stats[subject];
            }
        }

        /// <summary>
        /// The result comes back through OnFetchStatsSuccess; until then a new entry's State stays
        /// Unavailable.
        /// </summary>
        public void FetchStats(string id)
        {
            RemotePlayerDataManager.GetPlayerStats(id, OnFetchStatsSuccess);
        }

        public void MarkUsed()
        {
            FriendExpertManager.MarkFriendExpertUsed(UserId, SystemTime.Now);
        }


        /// <summary>
        /// Maps a correct rate to stars in steps of 0.1 above 0.5: 0.5 or less gives 0, 0.75 gives
        /// 3, and anything above 0.9 gives 5.
        /// </summary>
        private static int InterpretSubjectCorrectRateAsStars(float rate)
        {
            if (rate <= 0.5f)
            {
                return 0;
            }
            if (rate <= 0.6f)
            {
                return 1;
            }
            if (rate <= 0.7f)
            {
                return 2;
            }
            if (rate <= 0.8f)
            {
                return 3;
            }
            if (rate <= 0.9f)
            {
                return 4;
            }
            return 5;
        }

        /// <summary>
        /// Uses the first item whose reference reads player_stats after its colon and ignores the
        /// rest; a null response leaves the stats unchanged.
        /// </summary>
        private void OnFetchStatsSuccess(RemotePlayerDataManager.QueryResponse response)
        {
            if (response == null)
            {
                return;
            }

            foreach (var item in response.Items)
            {
                var reference = item["reference"] as string;
                // Takes the text after the first colon; with no colon, IndexOf gives -1, so the
                // whole reference is compared.
                var itemClassification = reference.Substring(reference.IndexOf(':') + 1);
                if (itemClassification == "player_stats")
                {
                    // The item is turned back into JSON and parsed as PlayerStats to map it onto
                    // that type.
                    var jsonString = VelrilixServices.LitJson.JsonMapper.ToJson(item);
                    Stats = VelrilixServices.LitJson.JsonMapper.ToObject<PlayerStats>(jsonString);
                    break;
                }
            }
            
        }
    }
}
