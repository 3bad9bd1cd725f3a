/*
 * Shows the target blaster progress view after each question. Each showing queues a tier-window
 * update with its animation, then either a fixed 1.5 s pause on game over or a 0.15 s pause
 * followed by a tap-to-continue prompt or a timed wait, and finally fires ProgressComplete. Only a
 * window of tiers around the current question is displayed, sized by the view's capacity. Power-up
 * requests are ignored.
 */
using System;
using System.Collections.Generic;
using Game;
using Model;

//using Millionaire;
using UnityEngine;
using UnityEngine.Events;



public class TargetBlasterProgressController : ProgressController
{
    [SerializeField]
    private TargetBlasterProgressView view;

    private ActiveQuestion activeQuestion;
    private List<QuestionTierInfo> tierInfos;

    /// <summary>
    /// Set when the prompt is shown and cleared at the start of each showing, so Show can restore
    /// the matching top-bar state if the view is shown again while the prompt is up.
    /// </summary>
    private bool tapToContinueShowing = false;

    override public ProgressControllerType Type
    {
        get { return ProgressControllerType.TargetBlaster; }
    }

    override public void Initialize(Logic logic, IMode mode, PowerUpTracker powerUpTracker)
    {
        this.activeQuestion = logic.ActiveQuestion;
        this.tierInfos = logic.TierInfos;

        view.Initialize(tierInfos.Count, mode.Decorator);
    }

    public override string GetLoggingName()
    {
        return "money_ladder";
    }

    override public void Show(object data = null)
    {
        GameTopBarHelper.ConfigureTopBarForViewState(tapToContinueShowing ? GameTopBarHelper.ViewState.ProgressAfterAnimation : GameTopBarHelper.ViewState.ProgressInitial);
        view.Show();
    }

    override public void Hide()
    {
        view.Hide();
    }

    override public void OnFirstShown()
    {
        OnShown(true, false);
    }

    override public void OnShownAfterQuestion()
    {
        OnShown(false, false);
    }

    override public void OnShownAfterQuestionBeforeGameOver()
    {
        OnShown(false, true);
    }

    override public void HandlePowerupUsageRequest(PowerUp powerUp, Logic logic)
    {
        // Power up logic is limited to loadQuestion, which is not relevant for target blaster
    }

    private void OnShown(bool firstShown, bool gameOver)
    {
        // Clears any prompt left from the previous question before the new animation starts.
        HideTapToContinue();

        ActionQueue queue = new ActionQueue();

        queue.Enqueue((UnityAction resume) => {
            UpdateViewAndPlayAnimation(firstShown, resume);
        });

        if (gameOver)
        {
            queue.EnqueueDelay(this, 1.5f);
        }
        else
        {
            queue.EnqueueDelay(this, 0.15f);
            queue.Enqueue((UnityAction resume) => {
                ShowTapToContinue(resume);
            });
        }


        queue.EnqueueImmediateConsuming(ProgressComplete);

        queue.Start();
    }

    private void UpdateViewAndPlayAnimation(bool firstShown, UnityAction onComplete)
    {
        List<TargetBlasterProgressView.TierInfo> displayedTierInfos = GetTierSubsetToDisplay(tierInfos, activeQuestion.Index, view.TierDisplayCapacity);

        TargetBlasterProgressView.AnimationType animationType = GetAnimationType(firstShown, activeQuestion.ResultCorrect);

        // On the first showing the progress is 0. Afterwards, active index 4 gives 5 if the answer
        // was correct and 4 if it was wrong.
        int progress = 0;
        if (!firstShown)
        {
            progress = activeQuestion.ResultCorrect ? activeQuestion.Index + 1 : activeQuestion.Index;
        }

        view.UpdateViewAndPlayAnimation(displayedTierInfos, tierInfos.Count, progress, animationType, onComplete);
    }

    private void ShowTapToContinue(UnityAction onComplete)
    {
        if (SettingsStore.GetBool("use_tap_to_continue_in_progress_view") || ABTests.IsActive("mini_store"))
        {
            tapToContinueShowing = true;
            view.ShowTapToContinue(onComplete);
        }
        else
        {
            this.Schedule(SettingsStore.GetFloat("progress_view_time"), onComplete);
        }
    }

    private void HideTapToContinue()
    {
        tapToContinueShowing = false;
        view.HideTapToContinue();
    }

    private void ProgressComplete()
    {
        EventManager.Trigger(EventKeys.ProgressComplete);
    }

    /// <summary>
    /// halfCapacity is floor(capacity/2) - 1. With capacity 7 and 20 tiers it is 2: index 1 shows
    /// 0..6, index 10 shows 8..14, and index 18 would end at 22, so the window is pinned to 13..19.
    /// With fewer tiers than capacity, the window is all of them.
    /// </summary>
    private List<TargetBlasterProgressView.TierInfo> GetTierSubsetToDisplay(List<QuestionTierInfo> tierInfos, int playerIndexBeforeAnimation, int displayCapacity)
    {
        int sliceStartIndex = 0;
        int sliceEndIndex = 0;

        int halfCapacity = (int)Math.Floor(displayCapacity / 2.0f) - 1;

        if(playerIndexBeforeAnimation <= halfCapacity)
        {
            sliceStartIndex = 0;
            sliceEndIndex = Math.Min(displayCapacity - 1, tierInfos.Count - 1);
        }
        else
        {
            sliceStartIndex = playerIndexBeforeAnimation - halfCapacity;
            sliceEndIndex = sliceStartIndex + (displayCapacity - 1);
            if (sliceEndIndex > tierInfos.Count - 1)
            {
                sliceStartIndex = Math.Max(0, tierInfos.Count - 1 - (displayCapacity - 1));
                sliceEndIndex = tierInfos.Count - 1;
            }
        }

        // A label is built for every tier and then sliced; labels are numbered from 1, and only
        // the last tier is flagged as final.
        List<TargetBlasterProgressView.TierInfo> displayInfos = new List<TargetBlasterProgressView.TierInfo>(tierInfos.Count);
        for(int i = 0;i < tierInfos.Count;i++)
        {
            displayInfos.Add(new TargetBlasterProgressView.TierInfo(TranslationStore.Format("target_blaster.question_label", i + 1), i, tierInfos.Count == (i + 1)));
        }

        return displayInfos.SliceInclusive(sliceStartIndex, sliceEndIndex);
    }

    private TargetBlasterProgressView.AnimationType GetAnimationType(bool firstShown, bool answerCorrect)
    {
        if (firstShown)
        {
            return TargetBlasterProgressView.AnimationType.GameStartDoNotMove;
        }
        else if (answerCorrect)
        {
            return TargetBlasterProgressView.AnimationType.Correct;
        }

        return TargetBlasterProgressView.AnimationType.WrongAnswer;
    }
}
