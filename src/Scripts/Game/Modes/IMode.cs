using System.Collections.Generic;
using Model;

namespace Game
{
    // A way to play a stage (PvP, themed PvP, Target Blaster): its ladder, its price, its rules and its updaters.
    // ModeFactory makes it in the lobby; GameController, Logic and the controllers of the Game scene play it.
    public interface IMode
    {
        bool UseMatchmaking { get; }
        bool ShowCelebrationModalsOverMoneyTree { get; }
        ProgressControllerType ProgressControllerType { get; }
        bool WalkAwayEnabled { get; }
        List<QuestionTierInfo> TierInfos { get; }
        bool EligibleToPlayAgain { get; }
        string PlayAgainButtonLabel { get; }
        ItemAmounts Cost { get; }
        GameOpponentData OpponentData { get; }
        Stage Stage { get; }
        IDecorator Decorator { get; }
        LevelManager.TransitionScene TransitionSceneWhenComingInFromLobby { get; }
        bool AffectedByRivalsEvent { get; }
        string GiftboxAffectedByVipMilestonePerk { get; }
        string LoggingSource { get; }
        IEvent MostImportantApplicableEventForLoggingPurposes { get; }
        CollectionEvent ApplicableCollectionEvent { get; }

        int GetFinalSafeIndex(ActiveQuestion activeQuestion, int questionIndexOfLastSafeTierReached, int lastCorrectlyAnsweredQuestionIndex);
        Question GetNewQuestion(int difficulty);
        List<ILogicSubscriber> GetLogicSubscribers(User user);
        IGiftboxGranter GetGiftboxGranter();
        bool CanUseExtraLifeLifeline(int extraLifeUsesThisQuestion, int extraLifeUsesThisMatch, bool isInFTUESafeZone);
        string LoggingRoundReference();
    }
}
