using System;
using System.Collections.Generic;
using Model;

namespace Game
{
    // Purely about the Millionaire Game logic, no UI involved. Does not know about rewards or player persistence
    public class Logic
    {
        private IMode mode;
        private QuestionTierInfo previousTier;

        private List<ILogicSubscriber> subscribers = new List<ILogicSubscriber>();
        private List<QuestionTierInfo> overrideTierInfos;
        /// <summary>
        /// Subscribers are added only after construction, so the first NextQuestion here notifies
        /// no one.
        /// </summary>
        public Logic(IMode mode, List<QuestionTierInfo> overrideTierInfos = null)
        {
            this.mode = mode;
            this.overrideTierInfos = overrideTierInfos;
            // Sets ActiveQuestion to tier 0, so ActiveQuestion is non-null once the constructor
            // returns.
            NextQuestion();
        }

        public ActiveQuestion ActiveQuestion { get; private set; }

        public List<QuestionTierInfo> TierInfos
        {
            // The override list, when given, fully replaces the mode's tiers for every index
            // lookup.
            get { return overrideTierInfos != null ? overrideTierInfos : mode.TierInfos; }
        }

        public int MilestoneIndexOfLastSafeTierReached
        {
            get
            {
                int questionIndex = QuestionIndexOfLastSafeTierReached;
                // -1 means no safe tier has been reached yet.
                if (questionIndex == -1)
                {
                    return -1;
                }
                return TierInfos[questionIndex].GetMilestoneIndex(TierInfos);
            }
        }

        public int QuestionIndexOfLastSafeTierReached
        {
            get
            {
                // For example, a wrong answer at index 3 scans indices 2, 1 and 0 for a safe tier.
                int index = LastCorrectlyAnsweredQuestionIndex;
                for(int i = index; i >= 0; i--)
                {
                    // find first safe index at or before current question
                    if(TierInfos[i].IsSafe) { return i; }
                }

                return -1;
            }
        }

        public int LastCorrectlyAnsweredQuestionIndex
        {
            // if result is correct the index points to the most recently answered question, otherwise, the latest question is incorrect so we subtract 1
            get { return ActiveQuestion.ResultCorrect ? ActiveQuestion.Index : ActiveQuestion.Index - 1; }
        }

        /// <summary>
        /// Returns the index of the question whose prize is kept at the end of the game,
        /// as decided by the mode from the last safe tier and the last correct answer.
        /// </summary>
        public int GetFinalSafeIndex()
        {
            return mode.GetFinalSafeIndex(ActiveQuestion, QuestionIndexOfLastSafeTierReached, LastCorrectlyAnsweredQuestionIndex);
        }

        public int NumberOfQuestionsAnsweredCorrectly
        {
            // For example, correct at index 4 gives 5, wrong at index 4 gives 4, and wrong at
            // index 0 gives 0.
            get { return LastCorrectlyAnsweredQuestionIndex + 1; }
        }

        public bool GameOver
        {
            get
            {
                // Only null while the constructor is still running.
                if (ActiveQuestion == null)
                {
                    return false;
                }

                // ActiveQuestion.Result is only set when active question is answered or when it times out
                if (!ActiveQuestion.ResultCorrect && ActiveQuestion.Result != QuestionResult.None)
                {
                    return true;
                }

                // if correct and its the last tier, game is over
                if (ActiveQuestion.ResultCorrect && ActiveQuestion.Index + 1 >= TierInfos.Count)
                {
                    return true;
                }
                return false;
            }
        }

        public string LastTappedAnswerUiElementText { get; set; }

        /// <summary>
        /// Mirrors NextQuestion's checks without changing state; keep the two in step.
        /// </summary>
        public bool HasNextQuestion()
        {
            int index;
            if (ActiveQuestion == null)
            {
                index = 0;
            }
            else
            {
                // don't go to next question if current is incorrect.
                if (ActiveQuestion.Result != QuestionResult.Correct) { return false; }
                index = ActiveQuestion.Index + 1;
            }

            if (index >= TierInfos.Count) { return false; }// no more questions
            return true;
        }

        public void NextQuestion()
        {
            int index;
            if (ActiveQuestion == null)
            {
                // One ActiveQuestion instance is reused for the whole game and SetTier updates it
                // in place.
                ActiveQuestion = new ActiveQuestion();
                index = 0;
            }
            else
            {
                // don't go to next question if current is incorrect.
                if (ActiveQuestion.Result != QuestionResult.Correct) { return; }
                index = ActiveQuestion.Index + 1;
            }

            // On the last tier, ActiveQuestion keeps the final question. With an empty tier list
            // it is created but never given a tier.
            if (index >= TierInfos.Count) { return; }// no more questions
            ActiveQuestion.SetTier(index, TierInfos[index]);
        }

        public QuestionTierInfo LastCompletedTierInfo()
        {
            // Indexes by the active question, so it is the completed tier only once that question
            // has a result.
            return TierInfos[ActiveQuestion.Index];
        }

        /// <summary>
        /// Scans from the top tier down and returns the second tier that has a gift box, or null if
        /// fewer than two have one. For example, boxes at 4, 9 and 14 give tier 9.
        /// </summary>
        public QuestionTierInfo FindQuestionTierWithSecondHighestGiftBoxReward()
        {
            QuestionTierInfo result = null;
            int i = 0;
            for (int tierIndex = TierInfos.Count - 1; tierIndex >= 0; tierIndex--)
            {
                var tier = TierInfos[tierIndex];
                if (tier.RewardTier != null && !string.IsNullOrEmpty(tier.RewardTier.GiftBoxReference))
                {
                    i++;
                    if (i == 2)
                    {
                        result = tier;
                        break;
                    }
                }
            }

            return result;
        }

        #region Events

        public void AddSubscribers(List<ILogicSubscriber> subscribers)
        {
            this.subscribers.AddRange(subscribers);
        }

        public void Notify(Action<ILogicSubscriber> notify)
        {
            // Subscribers are called in the order they were added.
            subscribers.ForEach(notify);
        }

        #endregion
    }
}
