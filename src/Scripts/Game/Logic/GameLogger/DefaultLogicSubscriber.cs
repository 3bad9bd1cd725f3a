/*
 * Gives an empty body for every subscriber hook, so a subscriber overrides only the notifications
 * it needs.
 */
namespace Game
{
    public class DefaultLogicSubscriber : ILogicSubscriber
    {
        public virtual void QuestionComplete(Logic logic) { }
        public virtual void PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion) { }
        public virtual void GameEnd(Logic logic, ResultsData resultsData) { }
        public virtual void TransitionToResults(Logic logic, ResultsData resultsData) { }
    }
}
