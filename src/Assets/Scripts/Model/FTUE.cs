/*
 * Holds one tutorial step read from JSON, with each field filled from the key named in its
 * JsonAlias. Steps and texts link to one another by string references, not by object fields.
 * NextStep and Text turn those strings into objects by asking FTUEStore and TranslationStore on
 * every read, so nothing is cached and a store change shows up at once. Versions, Triggers,
 * TriggerValue and Prereqs are kept as plain arrays for callers to test.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class FTUE {
        [JsonAlias("reference", false)] public readonly string       Reference;
        [JsonAlias("versions", false)]  public readonly int[]        Versions;
        [JsonAlias("triggers", false)]  public readonly Trigger[]    Triggers;
        [JsonAlias("trigger_value", false)] public readonly int[]    TriggerValue;
        [JsonAlias("next_step", false)] public readonly string       NextStepReference;
        [JsonAlias("prereqs", false)]   public readonly string[]     Prereqs;
        [JsonAlias("queue", false)]     public readonly bool         Queue;

        [JsonAlias("tap_screen", false)]    public readonly bool     TapScreen;
        [JsonAlias("highlight", false)]    public readonly string[]  Highlight;
        [JsonAlias("text", false)]          public readonly string   TextReference;
        [JsonAlias("popup_height", false)]   public readonly float PopupHeight;
        [JsonAlias("give_control", false)]   public readonly bool GiveControl;
        [JsonAlias("mark_complete", false)] public readonly bool     MarkComplete;
        [JsonAlias("tap_anywhere_height", false)] public readonly float   TapAnywhereHeight;
        [JsonAlias("never_show", false)] public readonly bool   NeverShow;

        /// <summary>
        /// Leaves every field at its default value; the fields are then filled from the JSON keys
        /// named in the JsonAlias attributes.
        /// </summary>
        public FTUE() {}

        /// <summary>
        /// Copies each argument into its readonly field one to one, with no checks, so a null array
        /// or reference stays null.
        /// </summary>
        public FTUE(string reference,
                    int[] versions,
                    Trigger[] triggers,
                    int[] triggerValue,
                    string nextStepReference,
                    string[] prereqs,
                    bool queue,
                    bool tapScreen,
                    string[] highlight,
                    string textReference,float popupHeight, bool giveControl,
                    bool markComplete, float tapAnywhereHeight, bool neverShow) {
            Reference = reference;
            Versions = versions;
            Triggers = triggers;
            TriggerValue = triggerValue;
            NextStepReference = nextStepReference;
            Prereqs  = prereqs;
            Queue = queue;

            TapScreen = tapScreen;
            Highlight = highlight;
            TextReference = textReference;
            PopupHeight = popupHeight;
            GiveControl = giveControl;
            MarkComplete = markComplete;
            TapAnywhereHeight = tapAnywhereHeight;
            NeverShow = neverShow;

        }

        /// <summary>
        /// Lists the events that can start a step; None is the first member and therefore the
        /// default value of an unset Trigger.
        /// </summary>
        public enum Trigger {
            None,
            EnterLobby,
            StageCarouselViewed,
            EnterRound,
            MilestoneReached,
            UnsafeQuestionReached,
            LobbyWithGiftBox,
            FirstExpertEarned,
            FirstDuplicateExpert,
            FirstExpertUpgradePossible,
            ExpertScreenViewed,
            ExpertScreenViewedWithUpgradeReady,
            BankReady,
            MaxGiftBoxes,
            GiftBoxModalDismiss,
            EnolaGranted,
            QuestionReached,
            RetryInSafeZone,
            IncorrectAnswerInSafeZone,
            EnterMatchMaking,
            PvPPhaseWin,
            CollectionEventActive,
            LobbyWithCollectionPoints,
            EventPanelDismissed
        }

        /// <summary>
        /// Looked up again on each read; JsonIgnore keeps this derived object out of serialization,
        /// so only NextStepReference is stored.
        /// </summary>
        [JsonIgnore]
        public FTUE NextStep {
            get {
                return FTUEStore.Get(NextStepReference);
            }
        }

        /// <summary>
        /// Resolves TextReference through TranslationStore on each read; only the reference string
        /// is part of the JSON.
        /// </summary>
        [JsonIgnore]
        public Translation Text {
            get {
                return TranslationStore.Get(TextReference);
            }
        }
    }
}
