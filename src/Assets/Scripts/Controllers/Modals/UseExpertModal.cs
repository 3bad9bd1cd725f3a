/*
 * Lists the player's experts for the current question, ordered so the most useful come first, and
 * closes once an expert is used. PerformOnetimeSetupLogic creates and initializes the list items
 * once. Each Initialize then refreshes those items in the order that Data computed. BeforeShow
 * resets the scroll position only on the first show after an Initialize.
 */
using System;
using System.Collections.Generic;
using Game;
using static Game.PowerUps;
using UnityEngine;
using UnityEngine.Events;
//using Millionaire.Models.Ab;
using Model;
using System.Linq;
using View;

public class UseExpertModal : GenericModal
{
    [SerializeField] private ScrollList expertList;
    private bool firstTimeShownSinceInitialize;
    
    /// <summary>
    /// Pairs an expert with its stat for the question's subject and with whether the question's
    /// knowledge entry names this expert. CompareTo orders ready experts first, then guaranteed
    /// ones, then higher stats. For example, two ready, unguaranteed experts with stats 70 and 40
    /// sort with 70 first.
    /// </summary>
    public class ExpertWithExpertiseData : IComparable<ExpertWithExpertiseData>
    {
        public readonly PlayerExpert PlayerExpert;
        public readonly int StatForSubject;
        public readonly bool Guaranteed;

        public ExpertWithExpertiseData(PlayerExpert playerExpert, Question question)
        {
            this.PlayerExpert = playerExpert;
            this.StatForSubject = playerExpert.GetSubjectStat(question.Subject);
            var knowledge = ExpertKnowledgeStore.Get(question.Reference);
            Guaranteed = knowledge != null && knowledge.Experts.Contains(playerExpert.Expert);
        }

        public int CompareTo(ExpertWithExpertiseData other)
        {
            if (this.PlayerExpert.IsReady != other.PlayerExpert.IsReady)
            {
                // Comparing other against this reverses the natural order, so true sorts before
                // false and larger stats sort before smaller ones.
                return other.PlayerExpert.IsReady.CompareTo(this.PlayerExpert.IsReady);
            }

            if (this.Guaranteed != other.Guaranteed)
            {
                return other.Guaranteed.CompareTo(this.Guaranteed);
            }

            return other.StatForSubject.CompareTo(this.StatForSubject);
        }
    }

    public new struct Data
    {
        public List<ExpertWithExpertiseData> Experts;
        public Question.SubjectType Subject;
        public ActiveQuestion ActiveQuestion;
        public int TotalQuestions;
        public string StageReference;

        public Data(List<PlayerExpert> experts, ActiveQuestion activeQuestion, int totalQuestions, string stageReference)
        {
            var subject = activeQuestion.Question.Subject;
            Experts = experts.Map((expert) => new ExpertWithExpertiseData(expert, activeQuestion.Question));
            if (!ABTests.IsActive("speed_up_expert"))
            {
                Experts.Sort();
            }
            else if (experts.Count > 0)
            {
                // Under speed_up_expert, one item is moved to the front regardless of readiness,
                // and the rest keep the normal order. That item is chosen by MaxItem using a key
                // that gives any guaranteed expert int.MaxValue and every other expert its stat.
                var lastReadyWinner = Experts.MaxItem(expert => expert.Guaranteed ? int.MaxValue : expert.StatForSubject);
                Experts.Remove(lastReadyWinner);
                Experts.Sort();
                Experts.Insert(0, lastReadyWinner);
            }
            Subject = subject;
            ActiveQuestion = activeQuestion;
            TotalQuestions = totalQuestions;
            StageReference = stageReference;
        }
    }

    public void Initialize(Data data)
    {
        this.SetCloseAndBackButtonAction(this.Dismiss);
        firstTimeShownSinceInitialize = true;

        // The items must already exist from PerformOnetimeSetupLogic. The loop stops at the first
        // missing item, and items past Experts.Count are not refreshed.
        for (int i = 0; i < data.Experts.Count; ++i)
        {
            var item = expertList.GetItemAtIndex<UseExpertModalItem>(i);
            if (item != null)
            {
                item.Refresh(data.Experts[i], data.Subject, data.ActiveQuestion, data.TotalQuestions, data.StageReference);
            }
            else
            {
                break;
            }
        }

        this.Listen(EventKeys.QuestionUseExpert, (ExpertResponse expert) =>
        {
            this.Dismiss();
        });
    }

    public void PerformOnetimeSetupLogic(List<PlayerExpert> data)
    {
        this.expertList.AddItems<UseExpertModalItem>(data.Count).ForEach(item => item.Initialize());
    }

    protected override void BeforeShow()
    {
        if (this.firstTimeShownSinceInitialize)
        {
            this.expertList.ResetScrollPosition();
            this.firstTimeShownSinceInitialize = false;
        }
    }
}
