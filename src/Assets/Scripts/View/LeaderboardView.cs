/*
 * Drives a tabbed leaderboard screen that switches between score leaderboards, a friends
 * leaderboard and a league view. Initialize wires the buttons, creates the scroll-list rows, picks
 * the first tab and subscribes to data-update events. Refresh then rebuilds the screen for the
 * selected tab: title, tab highlight, locked or coming-soon sections, the info and timer area, and
 * either a loading or not-available message or the filled rows. Filling goes through
 * PopulateForRegularLeaderboard or PopulateForLeaguesLeaderboard into Populate and sets the
 * user-position fields. OnVisibilityChanged reads those fields while scrolling to pin a separate
 * copy of the user's row at the top or bottom and to load avatars ahead of view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using View;

namespace View {
    public class LeaderboardView : HomeSubView {
        /// <summary>
        /// ReplacedByLeague tabs are hidden once the user is eligible for leagues, and League tabs
        /// are hidden while the user is not (see LeaderboardData.Enabled); the other values are
        /// always enabled.
        /// </summary>
        public enum LeaderboardType {
            Default,
            ReplacedByLeague,
            Friends,
            League,
            AllTime,
        }
        
        /// <summary>
        /// Per-tab settings filled in the inspector. Because this is a struct, CurrentLeaderboard
        /// returns a copy, so state changes such as ResetUpdatedLastSeen only stick when called on
        /// the array element itself, as OnDataUpdate does.
        /// </summary>
        [Serializable]
        private struct LeaderboardData {
            public string Reference;
            public LeaderboardType Type;
            public TabButton Button;
            /// <summary>
            /// Holds the rank stored before the first SetLastSeenRank call since the last reset; it
            /// is only meaningful while lastSeenUpdated is true.
            /// </summary>
            private int lastSeenRank;
            private bool lastSeenUpdated;
            
            public bool FriendsLeaderboard {
                get {
                    return Type == LeaderboardType.Friends;
                }
            }
            
            public bool League {
                get {
                    return Type == LeaderboardType.League;
                }
            }
            
            /// <summary>
            /// Example: a ReplacedByLeague tab is disabled when the user is eligible for leagues, a
            /// League tab is disabled when they are not, and every other combination is enabled.
            /// </summary>
            public bool Enabled {
                get {
                    bool eligible = LeaguesHelper.EligibleForLeaguesNotConsideringLevel();
                    if (eligible && Type == LeaderboardType.ReplacedByLeague) {
                        return false;
                    }
                    if (!eligible && League) {
                        return false;
                    }
                    return true;
                }
            }
            
            /// <summary>
            /// While the updated flag is set this returns the rank seen before the update, not the
            /// one just written; otherwise it reads the persisted value, which is -1 if none was
            /// ever stored.
            /// </summary>
            public int GetLastSeenRank() {
                if (lastSeenUpdated) {
                    return lastSeenRank;
                }
                return UserDataStore.GetInt(LastSeenUserDataKey(), -1);
            }
            
            /// <summary>
            /// Only the first call after a reset has effect: it snapshots the old stored rank, then
            /// persists the new one. Example: stored 12, SetLastSeenRank(8) makes GetLastSeenRank
            /// return 12 while the store holds 8; a later SetLastSeenRank(5) is ignored until
            /// ResetUpdatedLastSeen.
            /// </summary>
            public void SetLastSeenRank(int rank) {
                if (lastSeenUpdated) {
                    return;
                }
                lastSeenRank = GetLastSeenRank();
                lastSeenUpdated = true;
                UserDataStore.Set(LastSeenUserDataKey(), rank, true);
            }
            
            public void ResetUpdatedLastSeen() {
                lastSeenUpdated = false;
            }
            
            /// <summary>
            /// The "_fb" suffix gives a friends tab a separate stored rank from a non-friends tab
            /// that shares the same Reference.
            /// </summary>
            private string LastSeenUserDataKey() {
                return ("last_rank_seen_" + this.Reference + (this.FriendsLeaderboard ? "_fb" : ""));
            }
        }

        
        private const string FAST_ROLLOVER_LEADERBOARD = "fast_rollover_leaderboard";
        
        /// <summary>
        /// Number of rows past the last visible index whose avatars OnVisibilityChanged loads ahead
        /// of time.
        /// </summary>
        private const int AVATAR_LOADING_LEAD = 5;
        
        /// <summary>
        /// Length of the window after Initialize during which missing data shows the loading
        /// message instead of the not-available message.
        /// </summary>
        private const int DISPLAY_LOADING_MESSAGE_SECONDS = 5;

        /// <summary>
        /// Minimum height of the info section on the league tab or when no data is available; the
        /// tall height is used otherwise.
        /// </summary>
        [SerializeField]
        private float infoSectionShortHeight;

        [SerializeField]
        private float infoSectionTallHeight;

        #pragma warning disable 649
        [SerializeField]
        private JButton backButton;

        [SerializeField]
        private JButton leaguesInfoButton;

        [SerializeField]
        private ScrollList scrollList;

        [SerializeField]
        private GameObject loadingMessage;

        [SerializeField]
        private GameObject noLeaderboardMessage;

        [SerializeField]
        private GameObject userEntryTopAnchorBackground;

        [SerializeField]
        private GameObject userEntryBottomAnchorBackground;

        [SerializeField]
        private SimpleClock timer;

        [SerializeField]
        private SimpleClock leaguesComingSoonTimer;

        [SerializeField]
        private GameObject miniInfoSection;

        [SerializeField]
        private GameObject leaguesLockedSection;

        [SerializeField]
        private GameObject leaguesComingSoonSection;

        [SerializeField]
        private LayoutElement infoSection;

        [SerializeField]
        private LeaderboardData[] leaderboards;

        [SerializeField]
        private Utilities.PrefabInstantiator userEntryInstantiator;

        [SerializeField]
        private Text timerLabelText;

        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text leaguesLockedSectionText;

        [SerializeField]
        private LeaderboardWinnersSection winners;

        [SerializeField]
        private LeaderboardLeaguesSection leaguesInfo;

        [SerializeField]
        private JButton nativeButton;

        [SerializeField]
        private JButton inviteButton;

        [SerializeField]
        private Text nativeButtonText;

        [SerializeField]
        private SpriteDictionary nativeIcons;

        [SerializeField]
        private SpriteDictionary leagueTierIcons;
        #pragma warning restore 649

        /// <summary>
        /// Index into leaderboards for the selected tab; set by GetInitialLeaderboardIndex and by
        /// the tab button actions.
        /// </summary>
        private int currentLeaderboardIndex;

        /// <summary>
        /// True when the user's entry is not among the listed scores, so their row must come from a
        /// separately computed entity.
        /// </summary>
        private bool userNotOnList;

        private bool userInWinners;

        private bool userIsOnlyEntry;

        /// <summary>
        /// Scroll-list row index of the user's entry, or -1 when they are not on the list;
        /// OnVisibilityChanged compares it with the visible range.
        /// </summary>
        private int userIndex;

        /// <summary>
        /// Separate row showing the user, pinned at the top or bottom edge when their real row is
        /// off screen or absent.
        /// </summary>
        private LeaderboardEntry userEntry;

        private DateTime currentExpiration;

        /// <summary>
        /// Start of the loading-message window used by UpdateLoadingOrNotAvailableMessage.
        /// </summary>
        private DateTime timeOfInit;

        /// <summary>
        /// Lower bound for the avatar-loading loop, so rows already handled are not loaded again
        /// while scrolling down; Populate resets it to 0.
        /// </summary>
        private int lastAvatarLoaded;

        private LeaderboardData CurrentLeaderboard {
            get {
                return this.leaderboards[this.currentLeaderboardIndex];
            }
        }
        
        /// <summary>
        /// Must run before Refresh, because Refresh and the populate methods use userEntry, the
        /// scroll-list rows and the tab button actions created here.
        /// </summary>
        public void Initialize(UnityEngine.Events.UnityAction onBackButton) {
            this.userEntry = this.userEntryInstantiator.Instantiate<LeaderboardEntry>();
            this.userEntry.Initialize();
            this.userEntry.GetComponent<RectTransform>().pivot = new UnityEngine.Vector2(0.5f, 0.5f);
            this.backButton.SetAction(onBackButton);
            this.leaguesInfoButton.SetAction(delegate {
                EventManager.Trigger(EventKeys.ShowLeaguesInfoModal);
            });
            this.nativeButton.SetAction(this.OnNativeButton);
            this.nativeButtonText.text = TranslationStore.Get(NativeGamesPlatform.Name);
            this.inviteButton.SetAction(delegate {
                MillionaireLogger.Instance.UIEvent("leaderboard_invite_friend_button_click", null);
                NativeSharingManager.Share("friend_leaderboard", MillionaireLogger.Instance.LogNativeShareResult, string.Empty, null);
            });
            this.InitializeTabButtons();
            this.winners.Initialize();
            this.leaguesInfo.Initialize(this.leagueTierIcons);
            this.scrollList.ClearEventHandlers();
            this.scrollList.OnVisibilityUpdated += this.OnVisibilityChanged;
            // Enough rows are created for the largest leaderboard plus league divider rows, so a
            // league list with dividers fits.
            this.scrollList.AddItems<LeaderboardEntry>(LeaderboardHelper.MaxEntries + LeaguesHelper.MaxDividerEntries).ForEach(delegate(LeaderboardEntry item) {
                item.Initialize();
            });
            // The index is chosen before the listeners are added and before the first Refresh, so
            // the first draw already shows the right tab.
            this.currentLeaderboardIndex = this.GetInitialLeaderboardIndex();
            this.Listen(EventKeys.LeaderboardsUpdated, this.OnDataUpdate);
            this.Listen(EventKeys.LeaguesUpdated, this.OnDataUpdate);
            // Set before Refresh so the first call to UpdateLoadingOrNotAvailableMessage starts
            // the loading window from now.
            this.timeOfInit = DateTime.Now;
            this.Refresh();
        }
        
        /// <summary>
        /// Runs on every tab change and data update. Header and tab state are updated first. If no
        /// data is available, the rows are hidden and the user row is unpinned before the early
        /// return; otherwise rows are filled and the layout is rebuilt at once so sizes are correct
        /// in the same frame.
        /// </summary>
        public void Refresh() {
            this.titleText.text = ((string)(this.CurrentLeaderboard.League ? TranslationStore.Get("leaderboards.leagues_title") : TranslationStore.Get("leaderboards.title")));
            this.leaguesInfoButton.SetActive(this.CurrentLeaderboard.League);
            this.RefreshButtons();
            bool leaderboardAvailable = this.LeaderboardAvailable();
            if (this.isActiveAndEnabled) {
                // The sign-in prompt appears only when the view is active, so a refresh from a
                // data event while hidden does not open the modal.
                if (this.CurrentLeaderboard.FriendsLeaderboard) {
                    if (!AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider)) {
                        EventManager.Trigger<FacebookSignInModal.Data>(EventKeys.ShowFacebookSignInModal, new FacebookSignInModal.Data(false, null));
                    }
                }
            }
            if (this.CurrentLeaderboard.League) {
                this.ShowApplicableLeaguesLockedSection();
            }
            else {
                this.leaguesLockedSection.SetActive(false);
                this.leaguesComingSoonSection.SetActive(false);
                this.scrollList.gameObject.SetActive(true);
                this.infoSection.gameObject.SetActive(true);
            }
            // Example: a league tab or any tab without data gets infoSectionShortHeight; a regular
            // tab with data gets infoSectionTallHeight.
            bool shouldUseShortInfoSection = this.CurrentLeaderboard.League || !leaderboardAvailable;
            this.infoSection.minHeight = (shouldUseShortInfoSection ? this.infoSectionShortHeight : this.infoSectionTallHeight);
            this.miniInfoSection.SetActive(leaderboardAvailable);
            this.UpdateLoadingOrNotAvailableMessage();
            if (!leaderboardAvailable) {
                this.leaguesInfo.gameObject.SetActive(false);
                this.winners.gameObject.SetActive(false);
                this.AnchorUserEntry(anchored: false);
                for (int i = 0; i < this.scrollList.ItemCount; i++) {
                    this.scrollList.GetItemAtIndex<LeaderboardEntry>(i).gameObject.SetActive(false);
                }
                return;
            }
            if (this.CurrentLeaderboard.League) {
                this.PopulateForLeaguesLeaderboard();
            }
            else {
                this.PopulateForRegularLeaderboard();
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(this.scrollList.RectTransform);
        }
        
        /// <summary>
        /// Tab visibility is decided once here from Enabled; disabled tabs are hidden and get no
        /// action.
        /// </summary>
        private void InitializeTabButtons() {
            for (int i = 0; i < this.leaderboards.Length; i++) {
                // Copying the loop index gives each button closure its own value; capturing i
                // directly would make every button select the index the loop ended on.
                int leaderboardIndex = i;
                LeaderboardData leaderboard = this.leaderboards[leaderboardIndex];
                leaderboard.Button.gameObject.SetActive(leaderboard.Enabled);
                if (!leaderboard.Enabled) {
                    continue;
                }
                leaderboard.Button.SetAction(delegate {
                    this.currentLeaderboardIndex = leaderboardIndex;
                    this.Refresh();
                });
            }
        }
        
        /// <summary>
        /// Returns the first League tab when the user is eligible for leagues; otherwise, or when
        /// no League tab exists, it falls back to tab 0.
        /// </summary>
        private int GetInitialLeaderboardIndex() {
            bool onLeagues = LeaguesHelper.EligibleForLeaguesNotConsideringLevel();
            if (!onLeagues) {
                return 0;
            }
            for (int i = 0; i < this.leaderboards.Length; ++i) {
                if (onLeagues && this.leaderboards[i].League) {
                    return i;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Clears the last-seen snapshot on each array element, so the next SetLastSeenRank on any
        /// tab records a fresh previous rank, then redraws.
        /// </summary>
        private void OnDataUpdate() {
            for (int i = 0; i < this.leaderboards.Length; ++i) {
                this.leaderboards[i].ResetUpdatedLastSeen();
            }
            this.Refresh();
        }
        
        /// <summary>
        /// Called only after LeaderboardAvailable succeeds, so the scores lookup by Reference is
        /// present. The user's rank comes from their row in the list when present, otherwise from
        /// FindSelf or a fallback entity with rank 0.
        /// </summary>
        private void PopulateForRegularLeaderboard() {
            LeaderboardManager.LeaderboardScores scores = LeaderboardHelper.LeaderboardScores[this.CurrentLeaderboard.Reference];
            List<LeaderboardManager.Entity> currentEntityList = this.GetCurrentEntityList(scores);
            // EndTime is a count of seconds after Gilbert.Epoch; the result drives TimeRemaining
            // for the timer.
            this.currentExpiration = Gilbert.Epoch.AddSeconds(scores.Leaderboard.EndTime);
            if (this.CurrentLeaderboard.FriendsLeaderboard) {
                scores.RankEntities();
            }
            List<LeaderboardEntry.Data> entryDatas = currentEntityList.Map(new Func<LeaderboardManager.Entity, LeaderboardEntry.Data>(LeaderboardEntry.Data.FromLeaderboardEntity));
            bool userOnTopScores = entryDatas.FindIndex((LeaderboardEntry.Data entry) => entry.Entry.HasValue && entry.Entry.Value.IsSelf) != -1;
            bool shouldComputeSelfEntity = !userOnTopScores;
            LeaderboardEntry.Data? separateSelfEntity = default(LeaderboardEntry.Data?);
            long userEntryRank;
            if (shouldComputeSelfEntity) {
                LeaderboardManager.Entity entity = (scores.FindSelf(currentEntityList) ?? LeaderboardHelper.SelfEntity(0, 0));
                separateSelfEntity = LeaderboardEntry.Data.FromLeaderboardEntity(entity);
                userEntryRank = entity.Rank;
            }
            else {
                LeaderboardEntry.Data data = entryDatas.Find((LeaderboardEntry.Data entry) => entry.Entry.HasValue && entry.Entry.Value.IsSelf);
                userEntryRank = data.Entry.Value.Rank;
            }
            this.userNotOnList = !userOnTopScores;
            this.userInWinners = (userEntryRank <= this.winners.Count);
            this.userIsOnlyEntry = (entryDatas.Count == 1 && userOnTopScores);
            // The first winners.Count ranks are shown in the winners section, not the scroll list,
            // so rows start at rank winners.Count + 1. Example: winners.Count 3 and rank 7 gives
            // userIndex 3, the fourth scroll row.
            this.userIndex = ((!this.userNotOnList) ? (((int)userEntryRank - this.winners.Count - 1)) : (-1));
            this.Populate(entryDatas, true, separateSelfEntity);
        }
        
        /// <summary>
        /// The expiration is set before the registration check so the coming-soon timer in
        /// ShowApplicableLeaguesLockedSection counts down to the season end even when no rows are
        /// filled.
        /// </summary>
        private void PopulateForLeaguesLeaderboard() {
            LeaguesHelper.LeagueDisplayData leagueData = LeaguesHelper.LeagueData.Value;
            this.currentExpiration = leagueData.SeasonEndTime;
            if (!LeaguesHelper.UserRegistered) {
                return;
            }
            LeaguesHelper.ReportScoreAndRankSeen(leagueData.RankChangeData.NewScore, leagueData.RankChangeData.NewRank);
            List<LeaderboardEntry.Data> list = leagueData.Entries.Map((LeaguesHelper.LeagueDisplayDataEntry entry) => LeaderboardEntry.Data.FromLeagueDisplayEntry(entry, true));
            // Divider rows are inserted among the entries. topData keeps only rows with an Entry,
            // so dividers do not count toward userIsOnlyEntry.
            list = list.InsertMany(LeaguesHelper.GetLeagueDividersByInsertionIndex(leagueData));
            List<LeaderboardEntry.Data> topData = list.FindAll((LeaderboardEntry.Data entry) => entry.Entry.HasValue);
            this.userNotOnList = false;
            this.userInWinners = false;
            this.userIsOnlyEntry = (topData.Count == 1);
            // With showWinners false the rows map one-to-one onto this list, so the index,
            // dividers included, is the user's scroll-row index.
            this.userIndex = list.IndexOf(list.Find((LeaderboardEntry.Data entry) => entry.Entry.HasValue && entry.Entry.Value.IsSelf));
            this.Populate(list, false, default(LeaderboardEntry.Data?));
            // The rollover event is fired after the rows are filled, with true passed as an extra
            // argument to Trigger.
            LeaguesHelper.LeagueSeasonRolloverData seasonRolloverEvent = LeaguesHelper.SeasonRolloverData();
            if (seasonRolloverEvent != null && seasonRolloverEvent.IsValid) {
                EventManager.Trigger<LeaguesHelper.LeagueSeasonRolloverData>(EventKeys.LeagueSeasonRollover, seasonRolloverEvent, true);
            }
        }
        
        /// <summary>
        /// Entries before winnerCount belong to the winners section, so entry i goes to row i -
        /// winnerCount. Rows past the data are hidden. Example: 10 entries and 3 winners fill rows
        /// 0 to 6 and hide row 7 onward.
        /// </summary>
        private void Populate(List<LeaderboardEntry.Data> entries, bool showWinners, LeaderboardEntry.Data? separateSelfEntity = default(LeaderboardEntry.Data?)) {
            Model.Leaderboard leaderboard = LeaderboardStore.Get(this.CurrentLeaderboard.Reference);
            this.PopulateMiniInfoSection(leaderboard);
            this.PopulateInfoSection(leaderboard, entries);
            int winnerCount = (showWinners ? this.winners.Count : 0);
            for (int i = winnerCount; i < entries.Count && i < this.scrollList.ItemCount; i++) {
                this.scrollList.GetItemAtIndex<LeaderboardEntry>(i - winnerCount).Refresh(entries[i], this.CurrentLeaderboard.Type);
            }
            for (int j = Math.Max(0, entries.Count - winnerCount); j < this.scrollList.ItemCount; j++) {
                this.scrollList.GetItemAtIndex<LeaderboardEntry>(j).gameObject.SetActive(false);
            }
            // A separately computed self entity takes priority; otherwise the user row copies the
            // self entry found in the list.
            this.userEntry.Refresh(separateSelfEntity.HasValue ? separateSelfEntity.Value : entries.Find(entry => entry.Entry.HasValue && entry.Entry.Value.IsSelf), this.CurrentLeaderboard.Type);
            // Resetting the avatar bound and the scroll position makes the next visibility update
            // load avatars again from the top for the new data.
            this.lastAvatarLoaded = 0;
            this.scrollList.ScrollRect.StopMovement();
            this.scrollList.ResetScrollPosition();
        }
        
        /// <summary>
        /// League tabs hide the whole mini section and stop its timer. A positive Interval marks a
        /// timed leaderboard, which shows a countdown to currentExpiration. Untimed tabs show the
        /// invite button only on the friends tab. The native button is hidden in both branches.
        /// </summary>
        private void PopulateMiniInfoSection(Model.Leaderboard leaderboard) {
            if (this.CurrentLeaderboard.League) {
                this.miniInfoSection.SetActive(false);
                this.timer.StopTicking();
            }
            else {
                this.miniInfoSection.SetActive(true);
                Model.Translation nameTranslation = ((!this.CurrentLeaderboard.FriendsLeaderboard) ? TranslationStore.Get(leaderboard.Name) : TranslationStore.Get("leaderboard_facebook"));
                if (leaderboard.Interval > 0) {
                    this.timerLabelText.text = TranslationStore.Format("leaderboard.timer_label", nameTranslation);
                    this.timer.Initialize(this.TimeRemaining);
                    this.timer.StartTicking();
                    this.timer.gameObject.SetActive(true);
                    this.timerLabelText.gameObject.SetActive(true);
                    this.nativeButton.gameObject.SetActive(false);
                    this.inviteButton.gameObject.SetActive(false);
                }
                else {
                    this.timer.StopTicking();
                    this.timer.gameObject.SetActive(false);
                    this.timerLabelText.gameObject.SetActive(false);
                    this.nativeButton.gameObject.SetActive(false);
                    this.inviteButton.gameObject.SetActive(this.CurrentLeaderboard.FriendsLeaderboard);
                }
            }
        }
        
        /// <summary>
        /// The winners section receives the full entries list, including the top ranks that
        /// Populate skips in the scroll list.
        /// </summary>
        private void PopulateInfoSection(Model.Leaderboard leaderboard, List<LeaderboardEntry.Data> entries) {
            this.winners.gameObject.SetActive(!this.CurrentLeaderboard.League);
            this.leaguesInfo.gameObject.SetActive(this.CurrentLeaderboard.League);
            if (this.CurrentLeaderboard.League) {
                this.leaguesInfo.Refresh(LeaguesHelper.LeagueData.Value.LeagueTier, LeaguesHelper.LeagueData.Value.SeasonEndTime);
            }
            else {
                this.winners.Refresh(leaderboard, entries, this.CurrentLeaderboard.Type);
            }
        }
        
        /// <summary>
        /// Three mutually exclusive states: below the unlock level shows the locked text, high
        /// enough but not registered shows the coming-soon countdown, and otherwise the normal list
        /// and info section are shown.
        /// </summary>
        private void ShowApplicableLeaguesLockedSection() {
            bool userIsTooLow = !LeaguesHelper.HighEnoughLevelForActiveLeague(Millionaire.Instance.User.Level);
            bool userNotRegistered = !userIsTooLow && !LeaguesHelper.UserRegistered;
            if (userIsTooLow) {
                this.scrollList.gameObject.SetActive(false);
                this.infoSection.gameObject.SetActive(false);
                this.leaguesLockedSection.SetActive(true);
                this.leaguesComingSoonSection.SetActive(false);
                this.leaguesLockedSectionText.text = TranslationStore.Format("leagues_locked.unlock_at", LeaguesHelper.ActiveLeagueUnlockLevel);
            }
            else if (userNotRegistered) {
                this.scrollList.gameObject.SetActive(false);
                this.infoSection.gameObject.SetActive(false);
                this.leaguesLockedSection.SetActive(false);
                this.leaguesComingSoonSection.SetActive(true);
                this.leaguesComingSoonTimer.Initialize(this.TimeRemaining, () => (!this.leaguesComingSoonTimer.isActiveAndEnabled), false);
                this.leaguesComingSoonTimer.StartTicking();
            }
            else {
                this.scrollList.gameObject.SetActive(true);
                this.infoSection.gameObject.SetActive(true);
                this.leaguesLockedSection.SetActive(false);
                this.leaguesComingSoonSection.SetActive(false);
            }
        }
        
        private void RefreshButtons() {
            for (int i = 0; i < this.leaderboards.Length; i++) {
                if (!this.leaderboards[i].Enabled) {
                    continue;
                }
                this.leaderboards[i].Button.SetSelected(i == this.currentLeaderboardIndex);
            }
        }
        
        /// <summary>
        /// A league tab needs league data with a League set. A regular tab needs a scores entry for
        /// its Reference with a Leaderboard and a non-empty entity list. Every failing case returns
        /// false.
        /// </summary>
        private bool LeaderboardAvailable() {
            if (this.CurrentLeaderboard.League) {
                return (LeaguesHelper.LeagueData.HasValue && LeaguesHelper.LeagueData.Value.League != null);
            }
            bool available = LeaderboardHelper.LeaderboardScores != null && LeaderboardHelper.LeaderboardScores.ContainsKey(this.CurrentLeaderboard.Reference) && LeaderboardHelper.LeaderboardScores[this.CurrentLeaderboard.Reference].Leaderboard != null;
            LeaderboardManager.LeaderboardScores scores = (!available) ? null : LeaderboardHelper.LeaderboardScores[this.CurrentLeaderboard.Reference];
            List<LeaderboardManager.Entity> currentEntityList = this.GetCurrentEntityList(scores);
            if (currentEntityList == null || currentEntityList.IsEmpty()) {
                available = false;
            }
            return available;
        }
        
        /// <summary>
        /// Friends tabs use the full Entities list; other tabs use TopEntities. A null scores value
        /// yields null, which LeaderboardAvailable treats as unavailable.
        /// </summary>
        private List<LeaderboardManager.Entity> GetCurrentEntityList(LeaderboardManager.LeaderboardScores scores) {
            if (scores == null) {
                return null;
            }
            return ((!this.CurrentLeaderboard.FriendsLeaderboard) ? scores.TopEntities : scores.Entities);
        }
        
        /// <summary>
        /// Opens the platform's own leaderboard UI when already signed in with the native platform;
        /// otherwise it starts that sign-in. Each path logs its own UI event.
        /// </summary>
        private void OnNativeButton() {
            if (AuthenticationStore.FullyAuthenticatedWith(NativeGamesPlatform.AuthProvider)) {
                MillionaireLogger.Instance.UIEvent("native_leaderboard_button_click", null);
                NativeLeaderboardManager.ShowLeaderboardUI();
            }
            else {
                MillionaireLogger.Instance.UIEvent("googleplay_login_button_click_leaderboards", null);
                StandAloneAuthHelper.SignIn(NativeGamesPlatform.AuthProvider);
            }
        }
        
        /// <summary>
        /// Clamps at zero once the expiration has passed, so the timers never show a negative time.
        /// </summary>
        private TimeSpan TimeRemaining() {
            return ((!(this.currentExpiration <= SystemTime.Now)) ? (this.currentExpiration - SystemTime.Now) : TimeSpan.Zero);
        }
        
        /// <summary>
        /// firstVisible and lastVisible are fractional row indices rounded to one decimal. Pin
        /// rules: a user shown in the winners section is never pinned; a user off the list or at or
        /// past the last visible row is pinned at the bottom; a user at or before the first visible
        /// row is pinned at the top. Example: userIndex 12 with last 10.4 pins at the bottom.
        /// </summary>
        private void OnVisibilityChanged(float firstVisible, float lastVisible) {
            double firstRounded = Math.Round(firstVisible, 1);
            double lastRounded = Math.Round(lastVisible, 1);
            // Row 0 uses a strict comparison, so at scroll start (first 0.0) the top row is not
            // pinned; it is pinned only once first passes 0, such as 0.3.
            bool userEntryIndexBelowVisibleIndex = !this.userIsOnlyEntry && ((this.userIndex != 0 && (double)this.userIndex <= firstRounded) || (this.userIndex == 0 && (double)this.userIndex < firstRounded));
            bool userJustIndexAboveVisibleIndex = !this.userIsOnlyEntry && (double)this.userIndex >= lastRounded;
            if (this.userInWinners && !this.userNotOnList) {
                this.AnchorUserEntry(anchored: false);
            }
            else if (this.userNotOnList || userJustIndexAboveVisibleIndex) {
                this.AnchorUserEntry(anchored: true);
            }
            else if (userEntryIndexBelowVisibleIndex) {
                this.AnchorUserEntry(anchored: true, top: true);
            }
            else {
                this.AnchorUserEntry(anchored: false);
            }
            // Example: with ItemCount 100, first 0 and last 8, rows 0 to 12 get avatars and the
            // bound becomes 13. Scrolling to first 2 and last 10 then loads only rows 13 and 14.
            int visibleStart = Math.Max(this.lastAvatarLoaded, (int)firstRounded);
            int visibleEnd = Math.Min(this.scrollList.ItemCount - 1, (int)lastRounded + AVATAR_LOADING_LEAD);
            for (int i = visibleStart; i < visibleEnd; i++) {
                LeaderboardEntry entry = this.scrollList.GetItemAtIndex<LeaderboardEntry>(i);
                if (entry != null) {
                    entry.LoadAvatar();
                }
            }
            this.lastAvatarLoaded = Math.Max(0, visibleEnd);
        }
        
        /// <summary>
        /// Within the window after Initialize, this shows the loading message and reschedules
        /// itself. After the window it shows the not-available message. It clears both messages
        /// once data is available.
        /// </summary>
        private void UpdateLoadingOrNotAvailableMessage() {
            if (this.LeaderboardAvailable()) {
                this.noLeaderboardMessage.SetActive(false);
                this.loadingMessage.SetActive(false);
                return;
            }
            DateTime time = this.timeOfInit + new TimeSpan(0, 0, DISPLAY_LOADING_MESSAGE_SECONDS);
            bool showLoadingText = time > DateTime.Now;
            if (showLoadingText) {
                this.noLeaderboardMessage.SetActive(false);
                this.loadingMessage.SetActive(true);
                if (base.gameObject.active) {
                    // The delay is the whole-seconds part of the time left, at least 1. Example:
                    // 3.6 s left schedules in 3 s, then 0.6 s left schedules in 1 s, after which
                    // the window has passed.
                    this.Schedule(Math.Max(1, new TimeSpan(time.Ticks - DateTime.Now.Ticks).Seconds), this.UpdateLoadingOrNotAvailableMessage);
                }
            }
            else {
                this.noLeaderboardMessage.SetActive(true);
                this.loadingMessage.SetActive(false);
            }
        }
        
        /// <summary>
        /// At most one anchor background is active. Unpinning hides the user row and both
        /// backgrounds. Pinning moves the instantiator's anchor Y values to 1 for the top edge or 0
        /// for the bottom.
        /// </summary>
        private void AnchorUserEntry(bool anchored, bool top = false) {
            this.userEntryTopAnchorBackground.SetActive(top && anchored);
            this.userEntryBottomAnchorBackground.SetActive(!top && anchored);
            this.userEntry.gameObject.SetActive(anchored);
            if (!anchored) {
                return;
            }
            if (top) {
                RectTransform userEntryTransform = this.userEntryInstantiator.transform as RectTransform;
                userEntryTransform.SetAnchorYs(1f);
            }
            else {
                RectTransform userEntryTransform = this.userEntryInstantiator.transform as RectTransform;
                userEntryTransform.SetAnchorYs(0f);
            }
        }
    }
}
