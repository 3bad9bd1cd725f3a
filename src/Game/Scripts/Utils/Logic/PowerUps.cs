/*
 * Works out the game's lifeline outcomes. It picks the answers a fifty-fifty removes, builds an
 * audience vote split and rolls an expert's reply, weighting each by configured odds and by how
 * far into the question ladder the player is. It also charges for a powerup, using an owned item
 * first and hard currency second, and logs the spend. Tuning values are read from SettingsStore on
 * every call, so changing those keys changes the odds at once. Expert replies run
 * GetExpertResponseChances, then GetExpertResponseType, and the first expert use ever is forced to
 * be a correct, happy reply.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Game
{
    public static class PowerUps
    {
        //Settings keys
        const string MIN_AUDIENCE_CORRECT_WEIGHT_KEY = "min_audience_correct_weight";
        const string MAX_AUDIENCE_CORRECT_WEIGHT_KEY = "max_audience_correct_weight";
        const string MIN_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER_KEY = "min_audience_remaining_weight_multiplier";
        const string MAX_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER_KEY = "max_audience_remaining_weight_multiplier";
        const string MIN_EXPERT_MULTIPLIER_KEY = "min_expert_multiplier";
        const string MAX_EXPERT_MULTIPLIER_KEY = "max_expert_multiplier";
        const string ALWAYS_ENABLE_FIFTY_FIFTY = "powerup_fifty_fifty_always_enable";

        const string EXPERT_BASE_STAT = "expert.base_stat";
        const string EXPERT_STAR_VALUE = "expert.star_value";
        const string EXPERT_BASE_REMOVE_ONE = "expert.base_remove_one";
        const string EXPERT_BASE_REMOVE_TWO = "expert.base_remove_two";
        
        const int AUDIENCE_SIZE = 100;
        const float PER_AUDIENCE_MEMBER = 0.01f;

        /// <summary>
        /// Returns wrong-answer indices for the fifty-fifty lifeline to remove. The normal mode
        /// removes two answers less any already disabled, so with one disabled it removes one. The
        /// always-enabled mode removes half of the still-enabled answers, so with 4 answers and
        /// none disabled it removes 2. The count is clamped to the number of wrong answers, which
        /// means a zero or negative count removes nothing.
        /// </summary>
        public static List<int> GetFiftyFiftyAnswerIndices(ActiveQuestion question)
        {
            List<int> wrongIndices = question.GetWrongAnswerIndices();
            int numberToRemove;
            
            if (SettingsStore.GetBool(ALWAYS_ENABLE_FIFTY_FIFTY))
            {
                numberToRemove = (question.Answers.Count - question.DisabledAnswers.Count) / 2;
            }
            else
            {
                numberToRemove = 2 - question.DisabledAnswers.Count;
            }
            
            numberToRemove = Mathf.Clamp(numberToRemove, 0, wrongIndices.Count);

            return wrongIndices.Pick(numberToRemove);
        }

        /// <summary>
        /// Context recorded with a powerup spend: stage, zero-based question index, round and the
        /// optional expert whose details go into the transaction data.
        /// </summary>
        public struct PowerupUsageLogInfo
        {
            public readonly string StageRef;
            public readonly int ActiveQuestionIndex;
            public readonly string Round;
            public readonly PlayerExpert PlayerExpert;

            public PowerupUsageLogInfo(string stageRef, int activeQuestionIndex, string round, PlayerExpert playerExpert = null)
            {
                StageRef = stageRef;
                ActiveQuestionIndex = activeQuestionIndex;
                Round = round;
                PlayerExpert = playerExpert;
                AudiencePowerupResult = null;
            }

            /// <summary>
            /// Null until an audience result is recorded; ConsumePowerupItemInGame logs it as the
            /// correct flag only when it has a value.
            /// </summary>
            public bool? AudiencePowerupResult { get; private set; }

            /// <summary>
            /// Only the first call takes effect, and later calls leave the stored result unchanged.
            /// </summary>
            public void SetAudiencePowerupResult(bool b)
            {
                if (AudiencePowerupResult.HasValue)
                {
                    return;
                }

                AudiencePowerupResult = b;
            }
        }

        /// <summary>
        /// Gives one vote share per answer slot, made from 100 simulated votes of 0.01 each. The
        /// correct answer's pull comes from AudienceCorrectWeight for this question's position.
        /// </summary>
        public static List<float> GetAudienceData(ActiveQuestion activeQuestion, int totalQuestions)
        {
            return GetAnswerWeights(activeQuestion, AudienceCorrectWeight(activeQuestion.Index, totalQuestions));
        }

        /// <summary>
        /// True if the user holds at least one of the powerup item or can pay the price in hard
        /// currency. This mirrors the order of checks in ConsumePowerupItemInGame.
        /// </summary>
        public static bool CanConsumePowerupItem(PowerUp powerup, User user, int priceIfCharged)
        {
            return user.CanAfford(powerup.Reference, 1) ||
                   user.CanAfford("hard_currency", priceIfCharged);
        }

        /// <summary>
        /// Spends one owned powerup item when there is one, and otherwise charges priceIfCharged
        /// hard currency. It throws InvalidOperationException if neither is affordable. It returns
        /// true when an item was used, and false when currency was charged.
        /// </summary>
        public static bool ConsumePowerupItemInGame(PowerUp powerup, PowerUpTracker powerUpTracker, User user, int priceIfCharged, PowerupUsageLogInfo logInfo)
        {
            bool wasItem;

            string itemReference;
            int changeAmount;

            TransactionData transactionData = null;
            if (user.CanAfford(powerup.Reference, 1))
            {
                itemReference = powerup.Reference;
                changeAmount = 1;
                transactionData = new TransactionData("powerup_spend", logInfo.StageRef);
                wasItem = true;
            }
            else if (user.CanAfford("hard_currency", priceIfCharged))
            {
                itemReference = "hard_currency";
                changeAmount = priceIfCharged;
                // Buying an extra life with currency is logged under its own source, and every
                // other powerup is logged as an impulse spend. The powerup reference is also
                // recorded so the currency spend can be traced.
                string transactionSource = powerup.Reference == "powerup_extra_life" ? "extra_life_spend" : "powerup_impulse_spend";
                transactionData = new TransactionData(transactionSource, logInfo.StageRef);
                transactionData.Data.SetItem(powerup.Reference);
                wasItem = false;
            }
            else
            {
                throw new InvalidOperationException("Consume Powerup in game called when not enough item amount or hard currency");
            }

            // The question number is logged one-based, so index 0 is logged as question 1.
            transactionData.Data
                           .SetQuestionNumber(logInfo.ActiveQuestionIndex + 1)
                           .SetMatchId(null)
                           .SetRoundReference(logInfo.Round);

            if (logInfo.PlayerExpert != null)
            {
                PlayerExpert playerExpert = logInfo.PlayerExpert;
                string expertReference = playerExpert.Expert.Reference;
                // The expert's level is logged as the total star count at the expert's current
                // level, not as the raw level.
                int expertTotalStars = playerExpert.GetTotalStars(playerExpert.Level);
                int expertRarity = (int)playerExpert.Rarity;
                
                transactionData.Data
                               .SetExpertName(expertReference)
                               .SetExpertLevel(expertTotalStars)
                               .SetExpertRarity(expertRarity);
            }
            if (logInfo.AudiencePowerupResult.HasValue)
            {
                transactionData.Data.SetCorrect(logInfo.AudiencePowerupResult.Value);
            }

            user.Consume(itemReference, transactionData, changeAmount);

            // Only currency purchases count as impulse buys on the tracker; item spends leave it
            // unchanged.
            if (!wasItem)
            {
                powerUpTracker[powerup].IncrementImpulsePurchaseCount();
            }

            return wasItem;
        }

        /// <summary>
        /// An expert reply: which expert answered, the kind of help given and the mood it is shown
        /// with.
        /// </summary>
        public class ExpertResponse
        {
            public readonly PlayerExpert Expert;
            public readonly ExpertResponseType Type;
            public readonly ExpertResponseEmotion Emotion;

            public ExpertResponse(PlayerExpert expert, ExpertResponseType type, ExpertResponseEmotion emotion)
            {
                Expert = expert;
                Type = type;
                Emotion = emotion;
            }
        }

        public class FriendExpertResponse
        {
            public readonly FriendExpertManager.FriendExpertInfo FriendExpert;
            public readonly ExpertResponseType Response;
            public readonly ExpertResponseEmotion Emotion;

            public FriendExpertResponse(FriendExpertManager.FriendExpertInfo friendExpert, ExpertResponseType response, ExpertResponseEmotion emotion)
            {
                FriendExpert = friendExpert;
                Response = response;
                Emotion = emotion;
            }
        }

        public enum ExpertResponseType
        {
            NO_ANSWER,
            CORRECT,
            REMOVE1,
            REMOVE2
        }

        public enum ExpertResponseEmotion
        {
            HAPPY,
            NEUTRAL,
            SAD
        }

        /// <summary>
        /// The player's first expert use ever gives a correct, happy answer and marks experts as
        /// used. Later uses roll the reply from the expert's star count in the question's subject.
        /// </summary>
        public static ExpertResponse GetExpertResponse(PlayerExpert expert, ActiveQuestion activeQuestion, int totalQuestions)
        {
            PlayerStats stats = PlayerStats.GetUserInstance();
            if (!stats.PlayerUsedExperts)
            {
                PlayerStats.MarkUsedExpert();
                return new ExpertResponse(expert, ExpertResponseType.CORRECT, ExpertResponseEmotion.HAPPY);
            }
            
            int expertSubjectStars = expert.GetSubjectStat(activeQuestion.Question.Subject);
            
            ExpertResponseEmotion emotion;
            float expertCorrectChance;
            float remove2Odds;
            float remove1Odds;
            float noHelpOdds;
            GetExpertResponseChances(expertSubjectStars, activeQuestion, totalQuestions, out emotion, out expertCorrectChance, out remove2Odds,
                                     out remove1Odds, out noHelpOdds);

            ExpertResponseType type = GetExpertResponseType(expertCorrectChance, remove2Odds, remove1Odds, noHelpOdds);
            return new ExpertResponse(expert, type, emotion);
        }

        /// <summary>
        /// The same rules as GetExpertResponse, except that the friend expert's star count for the
        /// subject is read through its indexer.
        /// </summary>
        public static FriendExpertResponse GetFriendExpertResponse(FriendExpertManager.FriendExpertInfo friendExpert, ActiveQuestion activeQuestion,
                                                                   int totalQuestions)
        {
            PlayerStats stats = PlayerStats.GetUserInstance();
            if (!stats.PlayerUsedExperts)
            {
                PlayerStats.MarkUsedExpert();
                return new FriendExpertResponse(friendExpert, ExpertResponseType.CORRECT, ExpertResponseEmotion.HAPPY);
            }

            int expertSubjectStars = friendExpert[activeQuestion.Question.Subject];

            ExpertResponseEmotion emotion;
            float expertCorrectChance;
            float remove2Odds;
            float remove1Odds;
            float noHelpOdds;
            GetExpertResponseChances(expertSubjectStars, activeQuestion, totalQuestions, out emotion, out expertCorrectChance, out remove2Odds,
                                     out remove1Odds, out noHelpOdds);

            ExpertResponseType type = GetExpertResponseType(expertCorrectChance, remove2Odds, remove1Odds, noHelpOdds);
            return new FriendExpertResponse(friendExpert, type, emotion);
        }

        /// <summary>
        /// Moves linearly from the max setting at the first question to the min setting at the
        /// last. With min 0.3 and max 0.8 over 10 questions, index 0 gives t = 1 and 0.8, and index
        /// 9 gives t = 0 and 0.3. Mathf.Lerp clamps t to the range 0 to 1.
        /// </summary>
        public static float AudienceCorrectWeight(int questionIndex, int totalQuestions)
        {
            float time = 1f - questionIndex / (totalQuestions - 1f);
            return Mathf.Lerp(SettingsStore.GetFloat(MIN_AUDIENCE_CORRECT_WEIGHT_KEY),
                              SettingsStore.GetFloat(MAX_AUDIENCE_CORRECT_WEIGHT_KEY), time);
        }

        /// <summary>
        /// The base chance is base_stat plus stars times star_value. It slides from that base times
        /// the min multiplier at the first question to the base times the max multiplier at the
        /// last, and is capped at 1. With base 0.3, star value 0.1 and 2 stars the base is 0.5.
        /// With multipliers 1.2 and 0.6, question index 5 of 11 gives 0.6 - 0.3 * 0.5 = 0.45.
        /// </summary>
        public static float ExpertCorrectWeight(int stat, int questionIndex, int totalQuestions)
        {
            float baseStat = SettingsStore.GetFloat(EXPERT_BASE_STAT);
            float starValue = SettingsStore.GetFloat(EXPERT_STAR_VALUE);
            float factored = baseStat + (stat * starValue);

            float minMultiplier = SettingsStore.GetFloat(MIN_EXPERT_MULTIPLIER_KEY);
            float maxMultiplier = SettingsStore.GetFloat(MAX_EXPERT_MULTIPLIER_KEY);

            float highChance = factored * minMultiplier;
            float lowChance = factored * maxMultiplier;

            float finalChance = highChance - (highChance - lowChance) * ((float) questionIndex / (float)(totalQuestions - 1));
            finalChance = Mathf.Min(finalChance, 1f);
            return finalChance;
        }

        /// <summary>
        /// Builds a weight map that holds the correct answer and enabled wrong answers, then casts
        /// 100 votes, each going to the index that Gilbert.ChooseByWeight returns from that map.
        /// Slots outside the map stay at 0.
        /// </summary>
        static List<float> GetAnswerWeights(ActiveQuestion activeQuestion, float correctWeight)
        {
            var answerWeights = new List<float>(new float[activeQuestion.Answers.Count]);
            int correctAnswerIndex = activeQuestion.CorrectAnswerIndex;

            //Set the base weight for the correct question
            Dictionary<int, float> answerWeightDic = new Dictionary<int, float>();
            answerWeightDic[correctAnswerIndex] = correctWeight;

            //Determine how many other answers we need to give weight to (1 if the player used FiFi)
            int answersLeftToWeight = 3;
            if (activeQuestion.UsedPowerUps.Contains("powerup_fifty_fifty"))
            {
                // After a fifty-fifty only one wrong answer is left to weight. The correct answer
                // gains a random 25–75% of the weight it lacks, so a weight of 0.4 grows to
                // between 0.55 and 0.85.
                answerWeightDic[correctAnswerIndex] += UnityEngine.Random.Range(0.25f, 0.75f) * (1f - answerWeightDic[correctAnswerIndex]);
                answersLeftToWeight = 1;
            }

            //Distribute the weight amongst the other answers
            float lastAnswerWeight = answerWeightDic[correctAnswerIndex];
            // Each wrong answer in turn takes a random settings-bounded fraction of the weight not
            // yet given out, and the last one to be weighted takes the whole remainder. With
            // correct 0.5 and a multiplier of 0.5 the answers get 0.25, then 0.125, then 0.125,
            // for a total of 1. The loop stops early once the total reaches 1.
            for (int i = 0; i < 4 && answersLeftToWeight > 0 && lastAnswerWeight < 1f; i++)
            {
                if (i == correctAnswerIndex || activeQuestion.DisabledAnswers.Contains(i))
                {
                    continue;
                }

                if (answersLeftToWeight == 1)
                {
                    answerWeightDic[i] = 1f - lastAnswerWeight;
                }
                else
                {
                    answerWeightDic[i] = UnityEngine.Random.Range(SettingsStore.GetFloat(MIN_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER_KEY),
                                                                  SettingsStore.GetFloat(MAX_AUDIENCE_REMAINING_WEIGHT_MULTIPLIER_KEY)) *
                                         (1f - lastAnswerWeight);
                }

                lastAnswerWeight += answerWeightDic[i];
                answersLeftToWeight--;
            }
            
            //Distribute the votes based on the weight
            for (int i = 0; i < AUDIENCE_SIZE; i++)
            {
                int indexForVote = Gilbert.ChooseByWeight(answerWeightDic);
                answerWeights[indexForVote] += PER_AUDIENCE_MEMBER;
            }
            
            return answerWeights;
        }

        /// <summary>
        /// Splits the odds in order: correct first, then remove-two, remove-one and no help, each
        /// capped by what is left so the four sum to 1. For example, with correct 0.45, a base
        /// remove-two of 0.05 and 2 stars, remove-two is 0.15 (fits within 0.55) and leaves 0.40. A
        /// base remove-one of 0.1 gives 0.3, and no help gets the last 0.1.
        /// </summary>
        static void GetExpertResponseChances(int expertSubjectStars, ActiveQuestion activeQuestion, int totalQuestions, out ExpertResponseEmotion emotion, out float expertCorrectChance, out float remove2Odds, out float remove1Odds, out float noHelpOdds)
        {
            expertCorrectChance = ExpertCorrectWeight(expertSubjectStars, activeQuestion.Index, totalQuestions);

            float base2Odds = SettingsStore.GetFloat(EXPERT_BASE_REMOVE_TWO);
            float base1Odds = SettingsStore.GetFloat(EXPERT_BASE_REMOVE_ONE);
            float noHelpLeftover = 1f - expertCorrectChance;

            remove2Odds = base2Odds + (expertSubjectStars * base2Odds);
            if (remove2Odds > noHelpLeftover)
            {
                remove2Odds = noHelpLeftover;
            }

            noHelpLeftover -= remove2Odds;

            remove1Odds = base1Odds + (expertSubjectStars * base1Odds);
            if (remove1Odds > noHelpLeftover)
            {
                remove1Odds = noHelpLeftover;
            }

            noHelpLeftover -= remove1Odds;
            noHelpOdds = noHelpLeftover;

            // The mood is taken before adjusting for disabled answers, so it reflects the expert's
            // strength rather than how many answers are already gone.
            emotion = CalculateExpertResponseEmotion(expertCorrectChance, remove2Odds, remove1Odds);

            // Removal help that cannot apply is folded into other outcomes so the total stays the
            // same. With two or more answers disabled, both removal odds go to no help. With one
            // disabled, remove-two odds go to remove-one.
            if (activeQuestion.DisabledAnswers.Count >= 2)
            {
                noHelpOdds += remove2Odds + remove1Odds;
                remove1Odds = 0f;
                remove2Odds = 0f;
            }
            else if (activeQuestion.DisabledAnswers.Count == 1)
            {
                remove1Odds += remove2Odds;
                remove2Odds = 0f;
            }
        }

        /// <summary>
        /// Marks the last completed tier as safe and returns the current question index.
        /// </summary>
        public static int PerformMilestoneMakerPowerupEffect(Logic logic)
        {
            logic.LastCompletedTierInfo()
                 .SetIsSafe(true);
            return logic.ActiveQuestion.Index;
        }

        /// <summary>
        /// Picks one reply type with Gilbert.ChooseByWeight over the four computed odds.
        /// </summary>
        static ExpertResponseType GetExpertResponseType(float expertCorrectChance, float remove2Odds, float remove1Odds, float noHelpOdds)
        {
            Dictionary<ExpertResponseType, float> expertResponseOdds = new Dictionary<ExpertResponseType, float>
                                                                       {
                                                                           [ExpertResponseType.NO_ANSWER] = noHelpOdds,
                                                                           [ExpertResponseType.CORRECT] = expertCorrectChance,
                                                                           [ExpertResponseType.REMOVE1] = remove1Odds,
                                                                           [ExpertResponseType.REMOVE2] = remove2Odds
                                                                       };
            
            return Gilbert.ChooseByWeight(expertResponseOdds);
        }

        /// <summary>
        /// Scores the odds with removal help counted at a discount: remove-two at half and
        /// remove-one at a third. Odds of 0.45, 0.15 and 0.3 give 0.45 + 0.075 + 0.1 = 0.625. A
        /// score at or above the happy bound is HAPPY, at or above the neutral bound is NEUTRAL,
        /// and anything lower is SAD.
        /// </summary>
        static ExpertResponseEmotion CalculateExpertResponseEmotion(float correctRate, float remove2Rate, float remove1Rate)
        {
            float total = correctRate + (remove2Rate / 2f) + (remove1Rate / 3);

            ExpertResponseEmotion emotion = ExpertResponseEmotion.SAD;
            if (total >= SettingsStore.GetFloat("expert_happy_lower_bound"))
            {
                emotion = ExpertResponseEmotion.HAPPY;
            }
            else if (total >= SettingsStore.GetFloat("expert_neutral_lower_bound"))
            {
                emotion = ExpertResponseEmotion.NEUTRAL;
            }

            return emotion;
        }
    }
}
