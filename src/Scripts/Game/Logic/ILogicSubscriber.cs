namespace Game
{
    // What Logic.Notify tells the updaters, loggers and reward granters of a game.
    public interface ILogicSubscriber
    {
        void QuestionComplete(Logic logic);
        void PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion);
        void GameEnd(Logic logic, ResultsData resultsData);
        void TransitionToResults(Logic logic, ResultsData resultsData);
    }
}
