// The outcome of a finished game, as the mode's updater sets it on ResultsData.
public enum ResultTypes
{
    None,
    Won,
    Lost,
    Tie
}
