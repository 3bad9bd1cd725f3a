using System;

///<summary>
/// The rivalry the player is in: the bounty played for, the opponent, the player's score and team colour.
/// Kept by PlayerRivalEventProgress; the outcome compares the two scores.
///</summary>
public class ActiveRivalry
{
    public enum Outcome
    {
        PlayerWon,
        PlayerLost,
        Tie
    }

    public ActiveRivalry(long scoreOnBountyStart, RivalOpponentData rivalOpponentData, RivalEventHelper.GeneratedBounty generatedBounty, RivalEventHelper.TeamColor userTeamColor)
    {
        PlayerScore = scoreOnBountyStart;
        RivalOpponentData = rivalOpponentData;
        GeneratedBounty = generatedBounty;
        TeamColor = userTeamColor;
    }

    public long PlayerScore { get; private set; }
    public RivalOpponentData RivalOpponentData { get; private set; }
    public RivalEventHelper.GeneratedBounty GeneratedBounty { get; private set; }
    public RivalEventHelper.TeamColor TeamColor { get; private set; }

    public DateTime EndTime
    {
        get { return RivalOpponentData.RivalryEndTime; }
    }

    public Outcome GetOutcome()
    {
        long opponentScore = RivalOpponentData.CurrentScore;
        if (PlayerScore > opponentScore)
        {
            return Outcome.PlayerWon;
        }
        return PlayerScore < opponentScore ? Outcome.PlayerLost : Outcome.Tie;
    }
}
