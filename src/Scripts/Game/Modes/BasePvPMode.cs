/*
 * Shared base for PvP modes, where a match starts in a versus phase and can switch to a solo climb
 * phase. It builds the question tiers from the stage's cash values and reward tiers, spreading
 * each reward tier's soft currency and the collection event's points over the tiers it covers. It
 * also picks the question at which the AI opponent loses. When ChangePhase enters Climb, the tiers
 * get new safe points and the stage's first three reward tiers are placed. The recorded
 * MatchResult then decides, through GetFinalSafeIndex, which tier's prize is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

namespace Game
{
    public abstract class BasePvPMode : IMode
    {
        /// <summary>
        /// Stored in Result; SetResult keeps the first non-None value.
        /// </summary>
        public enum MatchResult { None, VersusCorrectTieOnLastQuestion, VersusWinOnLastQuestion, VersusTie, VersusLoss, ClimbWin, ClimbLoss }

        /// <summary>
        /// Created on the first RewardGranter access and reused after that.
        /// </summary>
        private DefaultRewardGranter granter;

        public abstract ItemAmounts Cost { get; }
        public abstract int XpReward { get; }
        public abstract List<ILogicSubscriber> GetLogicSubscribers(User user);

        protected BasePvPMode(){}

        #region IMode
        public PvPModePhase Phase { get; protected set; }
        public bool UseMatchmaking { get { return true; } }
        public bool ShowCelebrationModalsOverMoneyTree { get { return true; } }
        public ProgressControllerType ProgressControllerType { get { return ProgressControllerType.PvP; } }
        public bool WalkAwayEnabled { get { return Phase == PvPModePhase.Climb; } }
        public bool EligibleToPlayAgain { get { return Stage.IsCampaignStage; } }
        public string PlayAgainButtonLabel { get { return TranslationStore.Get("play.big"); } }
        public LevelManager.TransitionScene TransitionSceneWhenComingInFromLobby { get { return LevelManager.TransitionScene.PvPLoader; } }
        public bool AffectedByRivalsEvent { get { return true; } }
        public string GiftboxAffectedByVipMilestonePerk { get; protected set; }
        public MatchResult Result { get; protected set; }
        public Rewards PlayerCurrentGuaranteedRewards { get; set; }
        public Rewards OpponentCurrentGuaranteedRewards { get; set; }
        public Stage Stage { get; protected set; }
        public List<QuestionTierInfo> TierInfos { get; protected set; }
        public GameOpponentData OpponentData { get; protected set; }
        public int OpponentLosingQuestionIndex { get; protected set; }
        public IDecorator Decorator { get; protected set; }
        public string LoggingSource { get; set; }
        public IEvent MostImportantApplicableEventForLoggingPurposes  // if a collection event is applicable we always return that one, otherwise the first event in ApplicableEvents
        {
            // A collection event wins over the other applicable events; when there is none of
            // either, the result is null.
            get { return ApplicableCollectionEvent != null ? ApplicableCollectionEvent : ApplicableEvents.IsEmpty() ? null : ApplicableEvents.First(); }
        }
        #endregion

        public virtual Question GetNewQuestion(int difficulty)
        {
            return QuestionStore.PickOne(difficulty, false);
        }

        public List<Question> PickQuestions(int amount)
        {
            return SharedModeLogic.DefaultPickQuestions(amount, Stage.ThemedQuestionInfo);
        }

        /// <summary>
        /// A tie or a walk-away keeps the last correct answer; anything else falls back to the last
        /// safe tier. Example: with last correct 8 and last safe 5, walking away gives 8 and a loss
        /// gives 5. Either value can be -1.
        /// </summary>
        public int GetFinalSafeIndex(ActiveQuestion activeQuestion, int questionIndexOfLastSafeTierReached, int lastCorrectlyAnsweredQuestionIndex)
        {
            return Result == MatchResult.VersusTie || activeQuestion.Result == QuestionResult.WalkAway ? lastCorrectlyAnsweredQuestionIndex :  questionIndexOfLastSafeTierReached;
        }
        
        public void SetResult(MatchResult result)
        {
            // Once a result is set, later calls are ignored.
            if(Result != MatchResult.None) { return; }
            Result = result;
        }

        public void ChangePhase(PvPModePhase newPhase, int currentTierIndex)
        {
            // Phase is updated before the event fires, so listeners read the new phase. The climb
            // tier changes are applied only after the event.
            Phase = newPhase;
            EventManager.Trigger(EventKeys.PvPPhaseChange);
            
            HandleNewPhase(newPhase, currentTierIndex);
        }

        public IGiftboxGranter GetGiftboxGranter()
        {
            return RewardGranter;
        }

        public bool CanUseExtraLifeLifeline(int extraLifeUsesThisQuestion, int extraLifeUsesThisMatch, bool isInFTUESafeZone)
        {
            // A setting of zero or less disables that limit, and the FTUE safe zone allows use
            // regardless. Example: with per-question 1, per-match 3 and one use on this question,
            // it is blocked unless in the safe zone.
            int extraLivesPerQuestion = SettingsStore.GetInt("extra_lives_per_question");
            int extraLivesPerMatch = SettingsStore.GetInt("extra_lives_per_game");

            bool perQuestionLimitReached =
                extraLivesPerQuestion > 0 &&
                extraLifeUsesThisQuestion >= extraLivesPerQuestion;

            bool perMatchLimitReached =
                extraLivesPerMatch > 0 &&
                extraLifeUsesThisMatch >= extraLivesPerMatch;

            return (!perQuestionLimitReached && !perMatchLimitReached) || isInFTUESafeZone;
        }

        #region Helpers

        public string LoggingRoundReference()
        {
            // Passed as a delegate to the reward granter, so it is evaluated when rewards are
            // granted and follows later phase changes.
            return Phase == PvPModePhase.PvP ? "pvp" : "climb";
        }

        public CollectionEvent ApplicableCollectionEvent { get; set; }
        protected int? OverrideAILosingQuestionIndex { get; set; }
        protected List<IEvent> ApplicableEvents { get; set; }

        protected virtual DefaultRewardGranter RewardGranter
        {
            get
            {
                // The applicable event, stage and rivals flag are fixed when the granter is first
                // built. Later reassignment of ApplicableCollectionEvent does not change an
                // existing granter.
                if (granter == null)
                {
                    var rewardSupplier = new PvPRewardSupplier(this);
                    granter = new DefaultRewardGranter(rewardSupplier, MostImportantApplicableEventForLoggingPurposes, Stage, LoggingRoundReference, AffectedByRivalsEvent);
                }

                return granter;
            }
        }

        protected void CreateOpponentLosingQuestionIndex(User user)
        {
            // In a player's first two games the opponent loses at a fixed question: 4 after zero
            // games, 5 after one, unless an override is already set. Otherwise the AI's correct
            // answer count comes from the tier count, this stage and the highest stage unlocked at
            // the user's level.
            if (PlayerStats.GetUserInstance().GameCount < 2)
            {
                if (OverrideAILosingQuestionIndex == null)
                {
                    OverrideAILosingQuestionIndex = PlayerStats.GetUserInstance().GameCount == 0 ? 4 : 5;
                }
            }

            Stage unlockedStage = StageStore.GetMaxUnlockedStage(user.Level);
            OpponentLosingQuestionIndex = OverrideAILosingQuestionIndex ?? PvpAi.GetNumberOfCorrectAiAnswers(TierInfos.Count, Stage, unlockedStage);
        }

        /// <summary>
        /// Picks one question per cash value, adds a tier for each picked question and flags the
        /// last. Each reward tier's soft currency is split evenly, by integer division, over the
        /// tiers since the previous reward tier. Example: reward tiers at 4 (100) and 9 (250) give
        /// tiers 0–4 20 each, cumulative 20 to 100, and tiers 5–9 50 each, cumulative 150 to 350.
        /// Splitting 100 over 3 tiers would give 33 each, totalling 99.
        /// </summary>
        protected virtual void CreateQuestionTierInfo(User user)
        {
            QuestionTierValues tierValues = Stage.QuestionTierValues;

            int previousKeyRewardTierIndex = -1;
            int cummulativeSoftCash = 0;
            int cumulateCollectionPoints = 0;
            List<Question> questions = PickQuestions(tierValues.Cash.Length);
            CollectionEvent applicableCollectionEvent = ApplicableCollectionEvent;
            TierInfos = new List<QuestionTierInfo>();

            // Null when no collection event applies, and then every covered tier gets zero points.
            // Otherwise the list needs a value for each tier index up to the last reward tier.
            List<int> collectionEventPoints = applicableCollectionEvent == null ? null : applicableCollectionEvent.GetCollectionPointValues(Stage, user.Level);

            for (int i = 0; i < questions.Count; i++)
            {
                RewardTier rewardTier = Array.Find(Stage.RewardTiers, tier => tier.QuestionTierIndex == i);
                TierInfos.Add(new QuestionTierInfo(i, questions[i], tierValues.Cash[i], null, false, i == questions.Count - 1));
                if (rewardTier != null)
                {
                    int softCashPerTier = rewardTier.SoftCurrency / (i - previousKeyRewardTierIndex);
                    // Tiers after the last reward tier are never reached by this loop, so they get
                    // no soft currency or collection points set here.
                    for (int tier = previousKeyRewardTierIndex + 1; tier <= i; tier++)
                    {
                        int tierCollectionPoints = collectionEventPoints == null ? 0 : collectionEventPoints[tier];
                        cumulateCollectionPoints += tierCollectionPoints;
                        cummulativeSoftCash += softCashPerTier;
                        TierInfos[tier].SetSoftCurrency(softCashPerTier, cummulativeSoftCash);
                        TierInfos[tier].SetCollectionEventPoints(tierCollectionPoints, Mathf.CeilToInt(cumulateCollectionPoints));
                    }
                    previousKeyRewardTierIndex = i;
                }
            }
        }

        #endregion

        #region Phases

        /// <summary>
        /// Only entering Climb changes the tiers.
        /// </summary>
        private void HandleNewPhase(PvPModePhase phase, int currentTierIndex)
        {
            if (phase == PvPModePhase.Climb)
            {
                HandleTransitionToClimbPhase(currentTierIndex); 
            }
        }

        private void HandleTransitionToClimbPhase(int currentTierIndex)
        {
            UpdateRewardAndSafeTiersForClimbPhase(OpponentLosingQuestionIndex, currentTierIndex);
        }

        /// <summary>
        /// Places the stage's first three reward tiers and the climb's safe points. The first safe
        /// point is the opponent's losing question capped at the last tier, or the current tier
        /// after a versus loss. The second sits halfway toward the last tier, rounded up. Example:
        /// with 15 tiers and the opponent losing at 5, rewards go to 5, 10 and 14, and 5 and 14 are
        /// safe.
        /// </summary>
        private void UpdateRewardAndSafeTiersForClimbPhase(int opponentLoseIndex, int currentTierIndex)
        {
            RewardTier[] rewardTiers = Stage.RewardTiers;
            int lastQuestionIndex = TierInfos.Count - 1;
            int safeIndex1 = Math.Min(lastQuestionIndex, opponentLoseIndex);

            if (Result == MatchResult.VersusLoss)
            {
                safeIndex1 = currentTierIndex;
            }

            // When the first safe point is one of the last two tiers there is no room for a
            // midpoint, so the rewards move to the last three tiers. Example: a safe point at 13
            // of 14 gives rewards at 12, 13 and 14.
            bool lastTwoSafe = safeIndex1 >= lastQuestionIndex - 1;

            int safeIndex2 = safeIndex1 + (int)Mathf.Ceil((lastQuestionIndex - safeIndex1) / 2f);

            TierInfos[safeIndex1].SetIsSafe(true); // pvp loss point
            TierInfos[lastQuestionIndex].SetIsSafe(true); // last tier is always guaranteed safe

            if (lastTwoSafe)
            {
                safeIndex1 = lastQuestionIndex - 2;
                safeIndex2 = lastQuestionIndex - 1;
            }

            TierInfos[safeIndex1].SetRewardTier(rewardTiers[0]);
            TierInfos[safeIndex2].SetRewardTier(rewardTiers[1]);
            TierInfos[lastQuestionIndex].SetRewardTier(rewardTiers[2]);

            if (!lastTwoSafe)
            {
                // The middle reward tier becomes safe only with the silver-box test or VIP
                // eligibility; in that case its gift box is recorded as the perk's giftbox.
                var isSilverPerkUnlocked = ABTests.IsActive("milestone_silver_box") || VIPBenefitsHelper.EligibleForMilestoneAtSilverBox;
                TierInfos[safeIndex2].SetIsSafe(isSilverPerkUnlocked);

                if (isSilverPerkUnlocked)
                {
                    GiftboxAffectedByVipMilestonePerk = TierInfos[safeIndex2].RewardTier.GiftBoxReference;
                }
            }
        }

        #endregion
    }
}
