using System;
using System.Collections.Generic;
using System.Globalization;
using Model;
using VelrilixServices.LitJson;

/**
 * @class PlayerStats The player's lifetime statistics, kept in the player data under "player_stats": games
 * played, cash won, million dollar wins, running averages of how far and how well they play, their answers
 * per question subject, what they have spent and which experts they have collected. A friend's stats come
 * from the server in the same form (RemotePlayerDataManager), so everything a view shows is a stored value.
 */
[SQLiteModelName("player_stats")]
public class PlayerStats : PlayerData
{
    private const string REFERENCE = "player_stats";

    private static PlayerStats instance;

    public PlayerStats() { }

    public PlayerStats(string reference) : base(reference) { }

    [JsonAlias("game_count")]
    public int GameCount { get; private set; }

    [JsonAlias("total_winnings")]
    public long TotalWinnings { get; private set; }

    [JsonAlias("million_dollar_wins")]
    public int MillionDollarWins { get; private set; }

    // The first expert a player ever uses always answers right.
    [JsonAlias("used_experts")]
    public bool PlayerUsedExperts { get; private set; }

    // Running averages over all games: the final safe tier reached, the questions answered right, and the
    // share of the money ladder climbed (starting at player_stats.global_rtp_default).
    [JsonAlias("average_final_tier")]
    public float AverageFinalTier { get; private set; }

    [JsonAlias("average_correct_questions")]
    public float AverageCorrectQuestions { get; private set; }

    [JsonAlias("global_rtp")]
    public float GlobalRtp { get; private set; }

    [JsonAlias("total_spent")]
    public int TotalSpent { get; private set; }

    [JsonAlias("largest_purchase")]
    public int LargestPurchase { get; private set; }

    [JsonAlias("purchase_count")]
    public int PurchaseCount { get; private set; }

    [JsonIgnore]
    public float AverageSpend
    {
        get { return PurchaseCount == 0 ? 0f : (float)TotalSpent / PurchaseCount; }
    }

    // What the player spends per day since they installed the game.
    [JsonIgnore]
    public double UserValue
    {
        get
        {
            DateTime install = SystemTime.Now;
            if (UserDataStore.Exists("created_at"))
            {
                install = DateTime.Parse(UserDataStore.GetString("created_at"), CultureInfo.InvariantCulture);
            }
            return (double)TotalSpent / Math.Max(1, (SystemTime.Now - install).Days + 1);
        }
    }

    [JsonAlias("collected_common_experts")]
    public int CollectedCommonExperts { get; private set; }

    [JsonAlias("collected_uncommon_experts")]
    public int CollectedUncommonExperts { get; private set; }

    [JsonAlias("collected_rare_experts")]
    public int CollectedRareExperts { get; private set; }

    [JsonAlias("collected_epic_experts")]
    public int CollectedEpicExperts { get; private set; }

    [JsonAlias("collected_experts")]
    public int TotalCollectedExperts { get; private set; }

    // The player's last login: their friends see from it whether they still play (FriendExpertManager). The login
    // streak moved to PlayerStreaksProgress (15.0.0), which sets it with each login.
    [JsonAlias("last_login_time")]
    public DateTime LastLoginTime { get; private set; }

    [JsonAlias("current_login_streak")]
    public int DeprecatedCurrentLoginStreak { get; private set; }

    [JsonAlias("current_million_dollar_win_streak")]
    public int DeprecatedCurrentMillionDollarWinStreak { get; private set; }

    // Per subject (keyed by its name): questions answered and answered right, and the same weighted by
    // difficulty, a question at ladder index i counting 1 + i * player_stats.category_point_modifier points.
    [JsonAlias("question_counts")]
    private Dictionary<string, int> questionCounts = new Dictionary<string, int>();

    [JsonAlias("correct_counts")]
    private Dictionary<string, int> correctCounts = new Dictionary<string, int>();

    [JsonAlias("question_points")]
    private Dictionary<string, float> questionPoints = new Dictionary<string, float>();

    [JsonAlias("correct_points")]
    private Dictionary<string, float> correctPoints = new Dictionary<string, float>();

    [JsonIgnore] public float LifestyleQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.Lifestyle); } }
    [JsonIgnore] public float EntertainmentQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.Entertainment); } }
    [JsonIgnore] public float LanguageQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.Language); } }
    [JsonIgnore] public float ScienceQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.Science); } }
    [JsonIgnore] public float SportsAndHobbiesQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.SportsAndHobbies); } }
    [JsonIgnore] public float ArtsAndLiteratureQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.ArtsAndLiterature); } }
    [JsonIgnore] public float GeographyQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.Geography); } }
    [JsonIgnore] public float HistoryQuestionsCorrectRate { get { return GetCorrectRate(Question.SubjectType.History); } }

    public static void Load(bool force = false)
    {
        if (!force && instance != null) { return; }
        instance = PlayerData.Read<PlayerStats>(REFERENCE);
        if (instance == null)
        {
            instance = new PlayerStats(REFERENCE);
            instance.GlobalRtp = SettingsStore.GetFloat("player_stats.global_rtp_default");
        }
    }

    public static void Unload()
    {
        instance = null;
    }

    public static PlayerStats GetUserInstance()
    {
        Load();
        return instance;
    }

    public static void SetGameCount(int gameCount)
    {
        var stats = GetUserInstance();
        stats.GameCount = gameCount;
        stats.Write();
    }

    public static void SetTotalWinnings(long totalWinnings)
    {
        var stats = GetUserInstance();
        stats.TotalWinnings = totalWinnings;
        stats.Write();
    }

    public static void SetMillionDollarWins(int millionDollarWins)
    {
        var stats = GetUserInstance();
        stats.MillionDollarWins = millionDollarWins;
        stats.Write();
    }

    public static void RecordLogin(DateTime loginTime)
    {
        var stats = GetUserInstance();
        stats.LastLoginTime = loginTime;
        stats.Write();
    }

    public static void MarkUsedExpert()
    {
        var stats = GetUserInstance();
        stats.PlayerUsedExperts = true;
        stats.Write();
    }

    public static void UpdateCollectedExperts()
    {
        var stats = GetUserInstance();
        List<PlayerExpert> owned = PlayerExpertStore.All();
        stats.CollectedCommonExperts = owned.FindAll(expert => expert.Rarity == Item.Rarities.Common).Count;
        stats.CollectedUncommonExperts = owned.FindAll(expert => expert.Rarity == Item.Rarities.Uncommon).Count;
        stats.CollectedRareExperts = owned.FindAll(expert => expert.Rarity == Item.Rarities.Rare).Count;
        stats.CollectedEpicExperts = owned.FindAll(expert => expert.Rarity == Item.Rarities.Epic).Count;
        stats.TotalCollectedExperts = owned.Count;
        stats.Write();
    }

    // Takes the player's new lifetime spend: a rise is one more purchase of that amount; 0 clears the purchase stats.
    public static void UpdatePurchaseStats(int totalSpent)
    {
        var stats = GetUserInstance();
        if (totalSpent <= 0)
        {
            stats.PurchaseCount = 0;
            stats.LargestPurchase = 0;
        }
        else if (totalSpent > stats.TotalSpent)
        {
            stats.PurchaseCount++;
            stats.LargestPurchase = Math.Max(stats.LargestPurchase, totalSpent - stats.TotalSpent);
        }
        stats.TotalSpent = Math.Max(0, totalSpent);
        stats.Write();
    }

    // Called at the end of a game, before the game count goes up.
    public void RecordFinalTierAndCorrectQuestions(int finalTier, int tierCount, int correctQuestions)
    {
        int games = GameCount;
        AverageFinalTier = (AverageFinalTier * games + finalTier) / (games + 1);
        AverageCorrectQuestions = (AverageCorrectQuestions * games + correctQuestions) / (games + 1);
        GlobalRtp = (GlobalRtp * games + (tierCount > 0 ? (float)finalTier / tierCount : 0f)) / (games + 1);
        Write();
    }

    public void UpdateQuestionCountForSubject(Question.SubjectType subject, int questionIndex, bool answeredCorrectly)
    {
        string key = subject.ToString();
        float points = 1f + questionIndex * SettingsStore.GetFloat("player_stats.category_point_modifier");
        questionCounts.CreateOrAddToCount(key, 1);
        questionPoints.CreateOrAddToCount(key, points);
        if (answeredCorrectly)
        {
            correctCounts.CreateOrAddToCount(key, 1);
            correctPoints.CreateOrAddToCount(key, points);
        }
        Write();
    }

    // The ladder index of the average final tier; the averages are kept over all stages alike.
    public int AverageFinalTierIndex(string stageReference)
    {
        return Math.Max(0, (int)Math.Round(AverageFinalTier) - 1);
    }

    public int GetQuestionCountForSubject(Question.SubjectType subject)
    {
        return Get(questionCounts, subject.ToString());
    }

    public float GetCorrectRate(Question.SubjectType subject)
    {
        float asked = Get(questionPoints, subject.ToString());
        return asked <= 0f ? 0f : Get(correctPoints, subject.ToString()) / asked;
    }

    // Before 11.0.0 only the counts were kept: they become the points, each question counting 1.
    public void MigrateSubjectStatsV11()
    {
        foreach (var entry in questionCounts)
        {
            if (!questionPoints.ContainsKey(entry.Key))
            {
                questionPoints[entry.Key] = entry.Value;
                correctPoints[entry.Key] = Get(correctCounts, entry.Key);
            }
        }
        Write();
    }

    // GlobalRtp came with 14.0.0: older players start at the default.
    public void MigrateGlobalRtpV14()
    {
        GlobalRtp = SettingsStore.GetFloat("player_stats.global_rtp_default");
        Write();
    }

    private static T Get<T>(Dictionary<string, T> values, string key)
    {
        T value;
        return values != null && values.TryGetValue(key, out value) ? value : default(T);
    }
}
