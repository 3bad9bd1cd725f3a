using UnityEngine;

// The game's leaderboard on the device's own games service (through Unity's Social API).
public static class NativeLeaderboardManager
{
    static string leaderboardId;

    public static void Initialize(string id)
    {
        leaderboardId = id;
    }

    // Posts the score when the player is signed in with the service.
    public static void ReportScore(long score)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        Social.ReportScore(score, leaderboardId, success => { });
    }

    public static void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }
}
