/*
 * Persists a player's state in one event: the accumulated Progress, the part of it already
 * applied, and one-way flags for intro, initialization, finishing and the modals shown.
 * SetNewEvent reuses the same record for another event by clearing everything. Every mutator saves
 * immediately with Write(true). All properties except CurrentTierLoop have private setters, so
 * changes go through these methods.
 */
using System;
using VelrilixServices.LitJson;

namespace Model
{
    [SQLiteModelName("player_event_progress")]
    public class PlayerEventProgress : PlayerData
    {
        [JsonAlias("event_reference")]
        public string EventReference { get; private set; }

        [JsonAlias("progress")]
        public int Progress { get; private set; }

        [JsonAlias("applied_progress")]
        public int AppliedProgress { get; private set; }

        [JsonAlias("current_tier_loop")]
        public int CurrentTierLoop { get; set; }

        [JsonAlias("introduced")]
        public bool Introduced { get; private set; }

        [JsonAlias("initialized")]
        public bool Initialized { get; private set; }

        [JsonAlias("finished")]
        public bool Finished { get; private set; }

        [JsonAlias("questions_reset")]
        public bool QuestionsReset { get; private set; }
        
        [JsonAlias("intro_swrve_seen")]
        public bool IntroSwrveSeen { get; private set; }

        [JsonAlias("ending_soon_modal_seen")]
        public bool EndingSoonModalSeen { get; private set; }
        
        [JsonAlias("event_page_last_viewed_time_string")]
        public string EventPageLastViewedTimeString { get; private set; }

        /// <summary>
        /// Progress earned but not yet applied; for example, Progress 12 and AppliedProgress 8 give
        /// 4. OverwriteProgressToZero leaves AppliedProgress alone, so this value can go negative.
        /// </summary>
        [JsonIgnore]
        public int UnAppliedProgress { get { return Progress - AppliedProgress; } }

        /// <summary>
        /// Stored as a string; a null or empty string reads as DateTime.MinValue. The private
        /// setter formats the value with Gilbert.StringFromDate and then saves.
        /// </summary>
        [JsonIgnore]
        public DateTime EventPageLastViewedTime
        {
            get
            {
                if (string.IsNullOrEmpty(EventPageLastViewedTimeString)) return DateTime.MinValue;
                return Gilbert.UTCDateFromString(EventPageLastViewedTimeString);
            }
            private set
            {
                EventPageLastViewedTimeString = Gilbert.StringFromDate(value, true);
                Write(true);
            }
        }

        [JsonIgnore]
        private int pendingProgress;

        public PlayerEventProgress()
        {
            // Needed for JSON deserialization.
        }

        /// <summary>
        /// EventReference stays empty until SetNewEvent assigns an event.
        /// </summary>
        public PlayerEventProgress(string reference)
            : base(reference)
        {
            EventReference = string.Empty;
        }

        /// <summary>
        /// Clears all progress and flags for the new event. EventPageLastViewedTime is set through
        /// its setter, so the stored string becomes a formatted MinValue rather than empty.
        /// </summary>
        public void SetNewEvent(string eventReference)
        {
            EventReference = eventReference;
            Progress = 0;
            AppliedProgress = 0;
            Initialized = false;
            Introduced = false;
            Finished = false;
            QuestionsReset = false;
            CurrentTierLoop = 0;
            IntroSwrveSeen = false;
            EndingSoonModalSeen = false;
            EventPageLastViewedTime = DateTime.MinValue;
            Write(true);
        }

        public void SetInitialized()
        {
            Initialized = true;
            Write(true);
        }

        public void SetIntroduced()
        {
            Introduced = true;
            Write(true);
        }

        public void SetFinished()
        {
            Finished = true;
            Write(true);
        }

        public void SetQuestionsReset()
        {
            QuestionsReset = true;
            Write(true);
        }

        public void SetIntroSwrveSeen()
        {
            IntroSwrveSeen = true;
            Write(true);
        }

        public void SetEndingSoonModalSeen()
        {
            EndingSoonModalSeen = true;
            Write(true);
        }

        /// <summary>
        /// Goes through the property setter, which already saves, so the record is written twice.
        /// </summary>
        public void SetEventPageLastViewedTime(DateTime time)
        {
            EventPageLastViewedTime = time;
            Write(true);
        }

        /// <summary>
        /// Adds to Progress only; the amount reaches AppliedProgress when ApplyProgress is called.
        /// A negative argument lowers Progress.
        /// </summary>
        public void AddProgress(int progress)
        {
            Progress += progress;
            Write(true);
        }

        /// <summary>
        /// Marks all current progress as applied, which makes UnAppliedProgress zero.
        /// </summary>
        public void ApplyProgress()
        {
            AppliedProgress = Progress;
            Write(true);
        }

        /// <summary>
        /// Sets both values equal, so nothing is left unapplied.
        /// </summary>
        public void OverWriteProgressAndApply(int progress)
        {
            AppliedProgress = progress;
            Progress = progress;
            Write(true);
        }

        public void OverwriteProgressToZero()
        {
            Progress = 0;
            Write(true);
        }
    }
}
