/*
 * Drives the progress ladder screen for a two-player mode that can switch into a climb phase. Each
 * showing builds an ActionQueue whose steps each call a resume callback, so the view reset,
 * optional mini store, result animation, phase transition, next-turn update and final wait run
 * strictly in turn before the ProgressComplete event fires. A phase-change event only raises a
 * flag, which AfterQuestion reads and clears so the transition plays once, in order with the
 * results. The outcome chosen for the last question is kept in a field so the later next-turn step
 * can tell whether the player moves up, and milestone maker uses are counted to cap that power-up.
 */
using System.Collections.Generic;
using Game;
using Model;

//using Millionaire;
using static Model.FTUE;
using UnityEngine;
using UnityEngine.Events;



#pragma warning disable 649

public class PvPProgressController : ProgressController
{
    public enum QuestionOutcome
    {
        None,
        BothCorrect,
        BothWrong,
        OpponentLostPvP,
        PlayerLostPvP,
        PlayerClimbProgress,
        PlayerLostClimb,
        WalkAway
    }

    [SerializeField]
    private PvPProgressView view;

    private Logic logic;
    private ActiveQuestion activeQuestion;
    private List<QuestionTierInfo> tierInfos;
    private PowerUpTracker powerUpTracker;

    private Stage stage;
    private Game.BasePvPMode mode;

    /// <summary>
    /// Written by ShowPreviousQuestionResults and read by UpdateForNewTurn, so the results step
    /// must stay queued before the next-turn step.
    /// </summary>
    private QuestionOutcome previousQuestionOutcome;
    /// <summary>
    /// Raised by the PvPPhaseChange listener and cleared at the start of AfterQuestion, so each
    /// phase change is handled at most once.
    /// </summary>
    private bool unhandledNewPhase;
    /// <summary>
    /// Compared against the "num_milestone_makers_per_game" setting, where 0 means no cap.
    /// </summary>
    private int milestoneMakerUsesThisMatch = 0;

    override public ProgressControllerType Type
    {
        get { return ProgressControllerType.PvP; }
    }

    /// <summary>
    /// The mode is expected to be a Game.BasePvPMode; for any other mode the cast leaves this.mode
    /// null.
    /// </summary>
    override public void Initialize(Logic logic, IMode mode, PowerUpTracker powerUpTracker)
    {
        this.logic = logic;
        this.activeQuestion = logic.ActiveQuestion;
        this.tierInfos = logic.TierInfos;
        this.stage = mode.Stage;
        this.mode = mode as Game.BasePvPMode;
        this.powerUpTracker = powerUpTracker;

        // Only flags the change; the transition itself is queued by the next AfterQuestion so it
        // plays after that question's result.
        Listen(EventKeys.PvPPhaseChange, () => {
            unhandledNewPhase = true;
        });

        Listen<GrantedRewards>(EventKeys.StorePurchaseSuccess, view.RefreshPowerupButtons);

        view.Initialize(tierInfos, this.mode, mode.OpponentData, powerUpTracker);
    }

    public override string GetLoggingName()
    {
        return "money_ladder";
    }

    override public void Show(object data = null)
    {
        view.Show();
    }

    override public void Hide()
    {
        // Stops coroutines running on this component before the view goes away.
        StopAllCoroutines();

        view.Hide();
    }

    /// <summary>
    /// No results or phase steps here because no question has been answered yet; the final wait
    /// runs as if the game is not over.
    /// </summary>
    override public void OnFirstShown()
    {
        ActionQueue queue = new ActionQueue();
        queue.EnqueueImmediateConsuming(ResetViewState);
        queue.Enqueue((UnityAction resume) => {
            PlayEnterRoundFTUEIfApplicable(resume);
        });
        queue.Enqueue((UnityAction resume) => {
            UpdateForFirstTurn(resume);
        });
        queue.Enqueue((UnityAction resume) => {
            AnimationComplete(false, resume);
        });
        queue.EnqueueImmediateConsuming(ProgressComplete);

        queue.Start();
    }

    override public void OnShownAfterQuestion()
    {
        AfterQuestion(false);
    }

    override public void OnShownAfterQuestionBeforeGameOver()
    {
        AfterQuestion(true);
    }

    /// <summary>
    /// The cost comes from the tracker. When the item cannot be consumed, nothing is spent and the
    /// buttons are only refreshed to match the current state.
    /// </summary>
    public override void HandlePowerupUsageRequest(Model.PowerUp powerup, Logic logic)
    {
        Model.User user = Millionaire.Instance.User;
        int powerupCost = powerUpTracker.CalcInGameCostForPowerup(powerup);

        if (Game.PowerUps.CanConsumePowerupItem(powerup, user, powerupCost))
        {
            bool usedFromInventory = Game.PowerUps.ConsumePowerupItemInGame(powerup, powerUpTracker, user, powerupCost, new Game.PowerUps.PowerupUsageLogInfo(mode.Stage.Reference, activeQuestion.Index, mode.LoggingRoundReference()));

            // Only the milestone maker has an extra effect here: it changes the logic, counts
            // toward the per-match cap, and animates the tier index returned by the effect.
            switch (powerup.Reference)
            {
                case "powerup_milestone_maker":
                    int milestoneMakerIndex = Game.PowerUps.PerformMilestoneMakerPowerupEffect(logic);
                    milestoneMakerUsesThisMatch++;
                    view.PlayMilestoneAnimation(milestoneMakerIndex);
                    break;
            }

            OnProgressPowerupUsed(new Game.UsedPowerUpData(powerup, usedFromInventory, powerupCost, mode.LoggingRoundReference()));
        }
        else
        {
            view.RefreshPowerupButtons();
        }
    }

    private void OnProgressPowerupUsed(Game.UsedPowerUpData data)
    {
        view.OnPowerupUsed(data.PowerUp);

        EventManager.Trigger(EventKeys.PowerupUsed, data);
    }

    /// <summary>
    /// The flag and both indices are read once, when the queue is built, so every queued step sees
    /// the same values even though the steps run later.
    /// </summary>
    private void AfterQuestion(bool gameOver)
    {
        ActionQueue queue = new ActionQueue();

        bool isNewPhase = unhandledNewPhase;
        unhandledNewPhase = false;

        int safeTierIdx = logic.QuestionIndexOfLastSafeTierReached;
        int lastCorrectQuestionIndex = logic.LastCorrectlyAnsweredQuestionIndex;

        queue.EnqueueImmediateConsuming(ResetViewState);
        queue.Enqueue((UnityAction resume) => {
            ShowMiniStoreIfApplicable(resume);
        });
        queue.Enqueue((UnityAction resume) => {
            ShowPreviousQuestionResults(safeTierIdx, gameOver, isNewPhase, resume);
        });
        // The phase transition is queued between the results and the next-turn update only when a
        // phase change arrived since the last showing.
        if (isNewPhase)
        {
            queue.Enqueue((UnityAction resume) => {
                HandleNewPhase(mode.Phase, lastCorrectQuestionIndex, resume);
            });
        }
        queue.Enqueue((UnityAction resume) => {
            UpdateForNewTurn(safeTierIdx, gameOver, isNewPhase, resume);
        });
        queue.Enqueue((UnityAction resume) => {
            AnimationComplete(gameOver, resume);
        });
        queue.EnqueueImmediateConsuming(ProgressComplete);

        queue.Start();
    }

    private void ResetViewState()
    {
        GameTopBarHelper.ConfigureTopBarForViewState(GameTopBarHelper.ViewState.ProgressInitial);
        view.ResetAnimations(activeQuestion.Index);
    }

    private void ProgressComplete()
    {
        EventManager.Trigger(EventKeys.ProgressComplete);
    }

    private void PlayEnterRoundFTUEIfApplicable(UnityAction onComplete)
    {
        if (FTUEManager.Trigger(Trigger.EnterRound))
        {
            FTUEManager.SetOnComplete(onComplete);
        }
        else
        {
            onComplete();
        }
    }

    private void ShowPreviousQuestionResults(int safeTierIndex, bool gameOver, bool isNewPhase, UnityAction onComplete)
    {
        // samePhase is the inverse of isNewPhase, which lets a correct answer past the opponent's
        // losing index count as a PvP win at the phase boundary.
        previousQuestionOutcome = DetermineQuestionOutcome(!isNewPhase, mode.Result);

        switch (previousQuestionOutcome)
        {
            case QuestionOutcome.BothCorrect:
                view.ShowPrevQuestionResultBothCorrect(onComplete);
                break;
            case QuestionOutcome.BothWrong:
                view.ShowPrevQuestionResultBothWrong(onComplete);
                break;
            case QuestionOutcome.OpponentLostPvP:
                view.ShowPrevQuestionResultOpponentLostPvP(onComplete);
                break;
            case QuestionOutcome.PlayerLostPvP:
                view.ShowPrevQuestionResultPlayerLostPvP(activeQuestion.Index, safeTierIndex, onComplete);
                break;
            case QuestionOutcome.PlayerClimbProgress:
                view.ShowPrevQuestionResultPlayerClimbProgress(onComplete);
                break;
            case QuestionOutcome.PlayerLostClimb:
                view.ShowPrevQuestionResultPlayerLostClimb(safeTierIndex, activeQuestion.Index, onComplete);
                break;
            case QuestionOutcome.WalkAway:
                view.ShowPrevQuestionResultWalkAway(activeQuestion.Index, onComplete);
                break;
        }
    }

    private void ShowMiniStoreIfApplicable(UnityAction onComplete)
    {
        if (ABTests.IsActive("mini_store"))
        {
            EventManager.Trigger(EventKeys.FlushQueuedShowMiniStore, onComplete);
        }
        else
        {
            onComplete();
        }
    }

    /// <summary>
    /// First turn: target and safe index 0, the player counts as progressing, no game over, no
    /// milestone cap (-1) and the milestone maker is off.
    /// </summary>
    private void UpdateForFirstTurn(UnityAction onComplete)
    {
        view.UpdateForNewTurn(0, 0, true, false, -1, false, onComplete);
    }

    /// <summary>
    /// For active index 4 the target is 5; on game over it is 3 after a walk-away, otherwise the
    /// safe tier index.
    /// </summary>
    private void UpdateForNewTurn(int safeTierIndex, bool gameOver, bool isNewPhase, UnityAction onComplete)
    {
        bool progressesToNextQuestion = UserProgressesToNextQuestion(previousQuestionOutcome);

        int toIndex = activeQuestion.Index + 1;
        if (gameOver)
        {
            if (previousQuestionOutcome == QuestionOutcome.WalkAway)
                toIndex = activeQuestion.Index - 1;
            else
                toIndex = safeTierIndex;
        }

        // The milestone maker is offered only when its test is on, the phase allows it, uses are
        // under the cap (0 = unlimited), the game continues past index 0, and the tier just below
        // the target is not already the safe tier. For example, with a cap of 2 and 2 uses it is
        // off.
        var maxUsesPerMatch = SettingsStore.GetInt("num_milestone_makers_per_game");
        bool milestoneMakerActive = ABTests.IsActive("milestone_maker") &&
            (mode.Phase == Game.PvPModePhase.Climb || SettingsStore.GetBool("allow_milestone_maker_during_pvp")) &&
            (maxUsesPerMatch == 0 || milestoneMakerUsesThisMatch < maxUsesPerMatch) &&
            (!gameOver && toIndex > 0) &&
            (safeTierIndex != toIndex - 1);

        // -1 means no cap index; one is set only on a new phase whose second-highest gift box tier
        // is safe.
        int milestoneMakerMaxUseIndex = -1;
        if (isNewPhase)
        {
            QuestionTierInfo secondHighestGiftBoxTier = logic.FindQuestionTierWithSecondHighestGiftBoxReward();
            if (secondHighestGiftBoxTier.IsSafe)
            {
                milestoneMakerMaxUseIndex = secondHighestGiftBoxTier.TierIdx;
            }
        }

        view.UpdateForNewTurn(toIndex, safeTierIndex, progressesToNextQuestion, gameOver, milestoneMakerMaxUseIndex, milestoneMakerActive, onComplete);
    }

    private void HandleNewPhase(Game.PvPModePhase phase, int lastCorrectlyAnsweredQuestionIdx, UnityAction onComplete)
    {
        switch (phase)
        {
            case Game.PvPModePhase.Climb:
                HandleTransitionToClimbPhase(lastCorrectlyAnsweredQuestionIdx, onComplete);
                break;
            default:
                onComplete();
                break;
        }
    }

    /// <summary>
    /// Tiers are rebuilt only when the result is neither VersusLoss nor VersusTie, but the gift box
    /// reward panel is shown for every result, and closing it leads to the phase-win tutorial
    /// check.
    /// </summary>
    private void HandleTransitionToClimbPhase(int lastCorrectlyAnsweredQuestionIdx, UnityAction onComplete)
    {
        SoundManager.SetMusic("QuestionMusicTier2");

        if (mode.Result != Game.BasePvPMode.MatchResult.VersusLoss && mode.Result != Game.BasePvPMode.MatchResult.VersusTie)
        {
            view.UpdateTiersAfterPhaseChange(lastCorrectlyAnsweredQuestionIdx);
        }

        string reward = Game.RewardSupplierHelper.GetPvPGiftBoxReward(mode.Result, lastCorrectlyAnsweredQuestionIdx, tierInfos);
        view.ShowPvPPhaseResult(mode.Result, reward, () => { OnPvPRewardPanelClose(onComplete); });
    }

    /// <summary>
    /// A milestone tutorial takes precedence. Otherwise a game over continues at once, and a live
    /// game waits for a tap or for the "progress_view_time" delay.
    /// </summary>
    private void AnimationComplete(bool gameOver, UnityAction onComplete)
    {
        GameTopBarHelper.ConfigureTopBarForViewState(GameTopBarHelper.ViewState.ProgressAfterAnimation);

        int milestoneIndex = activeQuestion.TierInfo.GetMilestoneIndex(tierInfos);
        if (milestoneIndex > 0 && FTUEManager.Trigger(Trigger.MilestoneReached, milestoneIndex))
        {
            FTUEManager.SetOnComplete(onComplete);
        }
        else if (gameOver)
        {
            onComplete();
        }
        else if (!gameOver)
        {
            if (SettingsStore.GetBool("use_tap_to_continue_in_progress_view") || ABTests.IsActive("mini_store"))
            {
                view.EnableTapToContinue(onComplete);
            }
            else
            {
                this.Schedule(SettingsStore.GetFloat("progress_view_time"), onComplete);
            }
        }
    }

    private void OnPvPRewardPanelClose(UnityAction onComplete)
    {
        if (FTUEManager.Trigger(Trigger.PvPPhaseWin, PlayerStats.GetUserInstance().GameCount))
        {
            FTUEManager.SetOnComplete(onComplete);
        }
        else
        {
            onComplete();
        }
    }

    /// <summary>
    /// Example with OpponentLosingQuestionIndex 3: a correct answer at index 2 gives BothCorrect; a
    /// correct answer at index 3 gives OpponentLostPvP on a new phase, otherwise
    /// PlayerClimbProgress. Wrong answers are checked in the order walk-away, tie, index below the
    /// opponent's, then ClimbLoss; if none of these holds, the outcome is None.
    /// </summary>
    private QuestionOutcome DetermineQuestionOutcome(bool samePhase, Game.BasePvPMode.MatchResult matchResult)
    {
        bool correct = activeQuestion.ResultCorrect;
        bool opponentLoses = activeQuestion.Index < mode.OpponentLosingQuestionIndex;

        if (correct)
        {
            if (opponentLoses)
                return QuestionOutcome.BothCorrect;
            else if (!samePhase)
                return QuestionOutcome.OpponentLostPvP;
            else
                return QuestionOutcome.PlayerClimbProgress;
        }
        else if (activeQuestion.Result == QuestionResult.WalkAway)
        {
            return QuestionOutcome.WalkAway;
        }
        else if (matchResult == Game.BasePvPMode.MatchResult.VersusTie)
        {
            return QuestionOutcome.BothWrong;
        }
        else if (opponentLoses)
        {
            return QuestionOutcome.PlayerLostPvP;
        }
        else if (matchResult == Game.BasePvPMode.MatchResult.ClimbLoss)
        {
            return QuestionOutcome.PlayerLostClimb;
        }
        else
        {
            return QuestionOutcome.None;
        }
    }

    /// <summary>
    /// These are exactly the outcomes reached through a correct answer in DetermineQuestionOutcome.
    /// </summary>
    private bool UserProgressesToNextQuestion(QuestionOutcome questionOutcome)
    {
        return questionOutcome == QuestionOutcome.BothCorrect ||
            questionOutcome == QuestionOutcome.PlayerClimbProgress ||
            questionOutcome == QuestionOutcome.OpponentLostPvP;
    }
}
