/*
 * Computes a scripted tug-of-war score from how far the current time is through the event,
 * interpolating between configured progression points. The final rank comes from the last point.
 */
using Model;
using Utilities;
using UnityEngine;

public static class RiggedTugOfWarHelper
{
    public static float GetScore(CollectionEvent evnt)
    {
        float timePercentage = GetTimePercentage(evnt);
        Pair<Model.TugOfWarProgressionInfo, Model.TugOfWarProgressionInfo> adjacentScores = GetAdjacentScores(
            evnt.TugOfWarBoards, timePercentage);
        // Example: points (0.5, 0.7) and (1.0, 0.9) at time 0.75 give lerpVal 0.5 and score 0.8,
        // and the other team sees 0.2.
        float lerpVal = Mathf.InverseLerp(adjacentScores.First.Interval, adjacentScores.Second.Interval, timePercentage);
        float score = Mathf.Lerp(adjacentScores.First.Score, adjacentScores.Second.Score, lerpVal);

        return evnt.TugOfWarBoards.Team == "team_a" ? score : 1f-score;
    }

    public static int GetFinalRankOfTeam(TugOfWarBoardInfo boardInfo)
    {
        // A final score of exactly 0.5 counts as a loss for team_a.
        bool team_a_wins = boardInfo.ProgressionInfo.Last().Score > 0.5f;
        bool won = boardInfo.Team == "team_a" ? team_a_wins : !team_a_wins;
        return won ? 1 : 2;
    }

    private static float GetTimePercentage(CollectionEvent evnt)
    {
        return Mathf.Clamp01((float)(SystemTime.Now - evnt.StartTime).TotalSeconds / (float)(evnt.EndTime - evnt.StartTime).TotalSeconds);
    }

    private static Pair<TugOfWarProgressionInfo, TugOfWarProgressionInfo> GetAdjacentScores(TugOfWarBoardInfo boardInfo, float timePercentage)
    {
        int index = System.Array.FindIndex(boardInfo.ProgressionInfo, entry => entry.Interval > timePercentage);

        // Entries must be sorted by Interval. Before the first entry, a start point of score 0.5
        // at time 0 is used. After the last, both ends are that entry, so its score holds.
        if (index < 0)
        {
            return Pair.Create(boardInfo.ProgressionInfo.Last(), boardInfo.ProgressionInfo.Last());
        }
        else if (index == 0)
        {
            return Pair.Create(new TugOfWarProgressionInfo(0f, 0.5f), boardInfo.ProgressionInfo[0]);
        }

        return Pair.Create(boardInfo.ProgressionInfo[index - 1], boardInfo.ProgressionInfo[index]);
    }
}
