/*
 * Holds one stored record of the player's progress in a rival event: event reference, state, win
 * delta, player score, the rival's profile and scores, team colour, bounty level and a snapshot
 * used to rebuild the bounty. Fields are serialised under snake_case aliases, and each mutator
 * writes the record back at once. Load reads the stored instance, or a blank one, into a static
 * slot. GetActiveRivalry rebuilds an ActiveRivalry from the flat fields plus a bounty regenerated
 * through a caller-supplied function, and SetActiveRivalry flattens one back into them.
 */
using UkenServices.LitJson;
using Model;
using System;
using Candy;

namespace Model {
[SQLiteModelName("player_rival_event_progress")]
public class PlayerRivalEventProgress : PlayerData {
    /// <summary>
    /// Player level and wallet size taken when the bounty was generated, handed to the regeneration
    /// callback so the same bounty can be rebuilt later.
    /// </summary>
    public struct BountyGenerationData {
        public readonly int PlayerLevelAtBountyGeneration;
        public readonly long PlayerWalletSizeAtBountyGeneration;

        public BountyGenerationData(int playerLevelAtBountyGeneration, long playerWalletSizeAtBountyGeneration) {
            PlayerLevelAtBountyGeneration = playerLevelAtBountyGeneration;
            PlayerWalletSizeAtBountyGeneration = playerWalletSizeAtBountyGeneration;
        }
    }

    [JsonIgnore]
    private static PlayerRivalEventProgress instance;
    [JsonIgnore]
    public static bool Loaded { get; private set; }
    [JsonIgnore]
    public static PlayerRivalEventProgress Instance { get {
        return instance;
    } }

    [JsonIgnore]
    public string EventReference {
        get { return eventReference; }
    }
    [JsonInclude, JsonAlias("event_reference")]
    private string eventReference;

    [JsonIgnore]
    public RivalEventHelper.State EventState {
        // The state is stored as its integer value, so reordering the enum's members would change
        // the meaning of saved records.
        get { return (RivalEventHelper.State)eventStateInt; }
    }
    [JsonInclude, JsonAlias("event_state_int")]
    private int eventStateInt;

    [JsonIgnore]
    public int PlayerWinDelta {
        get { return playerWinDelta; }
    }

  
    [JsonInclude, JsonAlias("player_win_delta")]
    private int playerWinDelta;

    [JsonInclude, JsonAlias("player_level_at_bounty_generation")]
    private int playerLevelAtBountyGeneration;
    [JsonInclude, JsonAlias("player_wallet_size_at_bounty_generation")]
    private long playerWalletSizeAtBountyGeneration;

    [JsonInclude, JsonAlias("player_score")]
    private long playerScore;

    [JsonIgnore]
    public DateTime RivalryEndTime {
        get {
            if (string.IsNullOrEmpty(rivalryEndTimeString)) {
                // An empty or missing string yields the default DateTime rather than failing to
                // parse.
                return new DateTime();
            } else {
                return Gilbert.UTCDateFromString(rivalryEndTimeString);
            }
        }
        set {
            // Assigning the end time also persists the record.
            rivalryEndTimeString = Gilbert.StringFromDate(value, true);
            Write(true);
        }
    }
  
    [JsonIgnore]
    private RivalEventHelper.TeamColor TeamColor {
        get {
            return (RivalEventHelper.TeamColor)teamColorInt;
        }
        set {
            teamColorInt = (int)value;
            Write(true);
        }
    }
    [JsonInclude, JsonAlias("team_color_int")]
    private int teamColorInt;

    [JsonInclude, JsonAlias("current_bounty_level")]
    private int currentBountyLevel;

    [JsonInclude, JsonAlias("rival_fb_id")]
    private string rivalFbId;
    [JsonInclude, JsonAlias("rival_name")]
    private string rivalName;
    [JsonInclude, JsonAlias("rival_league_tier_reference")]
    private string rivalLeagueTierReference;
    [JsonInclude, JsonAlias("rival_hat_reference")]
    private string rivalHatReference;
    [JsonInclude, JsonAlias("rival_frame_reference")]
    private string rivalFrameReference;
    [JsonInclude, JsonAlias("rival_target_score")]
    private long rivalTargetScore;
    [JsonInclude, JsonAlias("rival_current_score")]
    private long rivalCurrentScore;
    [JsonInclude, JsonAlias("rival_xp")]
    private long rivalXp;
    [JsonInclude, JsonAlias("rival_initial_xp")]
    private long rivalInitialXp;
    [JsonInclude, JsonAlias("rival_score_distribution_seed")]
    private int rivalScoreDistributionSeed;
    [JsonInclude, JsonAlias("rivalry_end_time_string")]
    private string rivalryEndTimeString;
    [JsonInclude, JsonAlias("player_win_rate_at_rivalry_start")]
    private float playerWinRateAtRivalryStart;
    [JsonInclude, JsonAlias("player_avg_correct_qs_at_rivalry_start")]
    private float playerAvgCorrectQsAtRivalryStart;

    /// <summary>
    /// The base key matches the key Load reads with, so a fresh instance and a stored one share one
    /// slot.
    /// </summary>
    public PlayerRivalEventProgress() : base("player_rival_event_progress") { }

    public static void Load(bool force = false) {
        if (Loaded && !force) return;
        instance = Read("player_rival_event_progress", new PlayerRivalEventProgress());
        Loaded = true;
    }
    public static void Unload() {
        // Without a loaded instance nothing changes, so Loaded keeps its previous value.
        if (instance == null) return;
        instance = null;
        Loaded = false;
    }

    /// <summary>
    /// Resets only the event reference, win delta, bounty snapshot and state; rival fields, player
    /// score and bounty level keep their values until the next SetActiveRivalry.
    /// </summary>
    public void Clear() {
        eventReference = null;
        playerWinDelta = 0;
		ClearBountyGenData();
        SetState(RivalEventHelper.State.BountySelect);
        Write(true);
    }

    public void SetCurrentEventReference(string eventReference) {
        this.eventReference = eventReference;
        Write(true);
    }

    public void SetState(RivalEventHelper.State state) {
        this.eventStateInt = (int)state;
        Write(true);
    }

	public ActiveRivalry GetActiveRivalry(FlashEvent rivalEvent, Func<int, BountyGenerationData, RivalEventHelper.GeneratedBounty> regenerateBounty)
	{
		// The start time is derived rather than stored; for example, an end of 18:00 with a
		// two-hour match duration gives 16:00.
		DateTime matchStartTime = RivalryEndTime - rivalEvent.RivalEventData.MatchDuration;
		RivalOpponentData retOp = new RivalOpponentData(
			rivalFbId, rivalName, rivalLeagueTierReference, rivalHatReference, rivalFrameReference,
			rivalTargetScore, rivalCurrentScore, rivalXp, rivalInitialXp, matchStartTime, RivalryEndTime,
			playerWinRateAtRivalryStart, playerAvgCorrectQsAtRivalryStart, rivalScoreDistributionSeed);
		// Requires bounty data set since the last clear, because .Value on the null returned for
		// cleared data throws InvalidOperationException.
		return new ActiveRivalry(playerScore, retOp, regenerateBounty(currentBountyLevel, GetBountyGenData().Value), TeamColor);
	}

    public void SetActiveRivalry(ActiveRivalry activeRivalry) {
        var opData = activeRivalry.RivalOpponentData;

        this.rivalFbId = opData.FacebookId;
        this.rivalName = opData.Name;
        this.rivalLeagueTierReference = opData.LeagueTierReference;
        this.rivalHatReference = opData.Hat;
        this.rivalFrameReference = opData.Frame;
        this.rivalTargetScore = opData.TargetScore;
        this.rivalCurrentScore = opData.CurrentScore;
        this.rivalXp = opData.Xp;
        this.rivalInitialXp = opData.InitialXp;
        // Goes through the property so the time is stored as a string, which triggers an extra
        // write before the final one.
        this.RivalryEndTime = opData.RivalryEndTime;
        this.playerWinRateAtRivalryStart = opData.PlayerWinRateAtRivalryStart;
        this.playerAvgCorrectQsAtRivalryStart = opData.PlayerAvgCorrectQsAtRivalryStart;
        this.rivalScoreDistributionSeed = opData.ScoreDistributionSeed;
        // Only the bounty level is kept; GetActiveRivalry rebuilds the full bounty from it and the
        // generation snapshot.
        this.currentBountyLevel = activeRivalry.GeneratedBounty.BountyLevel;
        this.playerScore = activeRivalry.PlayerScore;
        this.TeamColor = activeRivalry.TeamColor;
        Write(true);
    }

	public BountyGenerationData? GetBountyGenData() {
		// The -1 values set by ClearBountyGenData mark the data as unset, and so does level 0,
		// while a wallet of 0 is still valid.
		if (playerLevelAtBountyGeneration < 1 || playerWalletSizeAtBountyGeneration < 0L)
		{
			return null;
		}

		return new BountyGenerationData(playerLevelAtBountyGeneration, playerWalletSizeAtBountyGeneration);
	}

	public void SetBountyGenData(int playerLevelAtBountyGeneration, long playerWalletSizeAtBountyGeneration) {
		this.playerLevelAtBountyGeneration = playerLevelAtBountyGeneration;
		this.playerWalletSizeAtBountyGeneration = playerWalletSizeAtBountyGeneration;
		Write(true);
	}

    public void UpdatePlayerScore(long newScore) {
        playerScore = newScore;
        Write(true);
    }

    public void UpdateRivalryWinDelta(int delta) {
        // Accumulates rather than replaces; for example, deltas of 2 and then -1 leave 1.
        playerWinDelta += delta;
        Write(true);
    }
    
	public void ClearBountyGenData() {
		// Sentinels that make GetBountyGenData return null until SetBountyGenData stores real
		// values.
		playerLevelAtBountyGeneration = -1;
		playerWalletSizeAtBountyGeneration = -1L;
		Write(true);
	}
}
}
