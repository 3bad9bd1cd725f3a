using VelrilixServices.LitJson;

// How many times the rating prompt has been shown (the count reset with each new app version), and when it was last shown; kept in the player data.
[SQLiteModelName("rating_prompt_tracker")]
public class RatingPromptTracker : PlayerData
{
    private const string REFERENCE = "rating_prompt_tracker";

    private static RatingPromptTracker instance;

    public RatingPromptTracker() { }

    public RatingPromptTracker(string reference) : base(reference) { }

    [JsonAlias("appearance_count")]
    private int appearanceCount;

    [JsonAlias("last_appearance_time")]
    private System.DateTime lastAppearanceTime;

    public static int RatingPromptAppearanceCount
    {
        get { return instance.appearanceCount; }
    }

    public static System.DateTime LastAppearanceTime
    {
        get { return instance.lastAppearanceTime; }
    }

    public static void Load(bool force = false)
    {
        if (!force && instance != null) { return; }
        instance = PlayerData.Read<RatingPromptTracker>(REFERENCE, new RatingPromptTracker(REFERENCE));
    }

    public static void Unload()
    {
        instance = null;
    }

    public static void IncrementRatingPromptAppearanceCount()
    {
        instance.appearanceCount++;
        instance.lastAppearanceTime = SystemTime.Now;
        instance.Write();
    }

    public static void ResetRatingPromptAppearanceCount()
    {
        instance.appearanceCount = 0;
        instance.Write();
    }
}
