/*
 * Builds the question list for a game in three steps. A QuestionPickerProperties value plans how
 * many questions go at each difficulty from 1 to 15. PickQuestions or PickThemedQuestions fills
 * those slots from the question stores. DoFinalQuestionChecks then tops up the count and fills
 * gaps. The properties are passed by ref, so a range narrowed in the constructor carries through
 * every picker. Picked lists keep one position per planned question, with null where the store
 * came up short, so the themed merge can swap questions position by position.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

namespace Game
{
	public static class SharedModeLogic
	{
		/// <summary>
		/// QuestionsAtDifficulty is indexed by difficulty, so slot 0 is never filled and slots 1 to
		/// 15 hold how many questions to pick at that difficulty.
		/// </summary>
		struct QuestionPickerProperties
		{
			public readonly bool ScaleDifficulty;
			public readonly bool EasyFTUE;
			public readonly ThemedQuestionInfo ThemedQuestionInfo;
			public readonly int TotalQuestions;

			public int ScaledMinDifficulty;
			public int ScaledMaxDifficulty;

			public int[] QuestionsAtDifficulty;

			public QuestionPickerProperties(bool scaleDifficulty, bool easyFtue, ThemedQuestionInfo themedQuestionInfo, int totalQuestions)
			{
				ScaleDifficulty = scaleDifficulty;
				EasyFTUE = easyFtue;
				ThemedQuestionInfo = themedQuestionInfo;
				TotalQuestions = totalQuestions;

				ScaledMinDifficulty = 1;
				ScaledMaxDifficulty = 15;

				QuestionsAtDifficulty = new int[16];

				// Scaling has to run first, because CalculateScaledQuestionsAtDifficulty reads the
				// ScaledMinDifficulty and ScaledMaxDifficulty it may narrow.
				if( scaleDifficulty )
				{
					ScaleQuestionDifficulties(ref this);
					CalculateScaledQuestionsAtDifficulty();
				}
				else
				{
					CalculateUnscaledQuestionsAtDifficulty();
				}
			}

			/// <summary>
			/// Spreads questions over the full range: with 5 questions the ratio is 3, so one
			/// question each lands at difficulties 3, 6, 9, 12 and 15. With more than 15 questions,
			/// several share a difficulty.
			/// </summary>
			private void CalculateUnscaledQuestionsAtDifficulty()
			{
				//DebugInfo: indexToDifficultyRatio: Takes the number of questions for a play session and answers the question: 'If I am going to play {amount of questions} I should increase my difficulty by how much after each question answered? '
				float indexToDifficultyRatio = 15f / TotalQuestions;

				for( int i = 0; i < TotalQuestions; i++ )
				{
					//Increase difficulty at each question based of the indexToDifficultyRatio
					int currentDifficulty = Mathf.Clamp(Mathf.RoundToInt((i + 1) * indexToDifficultyRatio), 1, 15);
					QuestionsAtDifficulty[currentDifficulty]++;
				}
			}

			private void CalculateScaledQuestionsAtDifficulty()
			{
				for( int i = 0; i < TotalQuestions; i++ )
				{
					// Linear ramp across the scaled range: with range 1 to 15 and 5 questions, the
					// percentages 0, 0.25, 0.5, 0.75 and 1 give 1, 4.5, 8, 11.5 and 15, which
					// CeilToInt turns into 1, 5, 8, 12 and 15.
					float difficultyPercentage = i / (float)(TotalQuestions - 1);

					int difficulty = Mathf.CeilToInt(Mathf.Lerp(ScaledMinDifficulty, ScaledMaxDifficulty, difficultyPercentage));

					QuestionsAtDifficulty[difficulty]++;
				}
			}
		}

		const string SHAKESPEARE_QUESTION = "436280";

		const int QuestionCheckRetries = 5;

		/// <summary>
		/// Decides easy or scaled picking, takes the themed path only when themed info is given,
		/// then repairs the result in place.
		/// </summary>
		public static List<Question> DefaultPickQuestions(int questionsToPick, ThemedQuestionInfo themedQuestionInfo = null)
		{
			//Question Settings
			int gamesPlayed = PlayerStats.GetUserInstance().GameCount;
			int starterGamesCount = SettingsStore.GetInt("starter_games_count");
			// Easy starter questions apply only before starter_games_count games and never to
			// themed picks, while scaling applies only from that count on, so both flags are never
			// true at once.
			bool easyQuestionMode = ABTests.IsActive("easy_question_ftue") && gamesPlayed < starterGamesCount && themedQuestionInfo == null;
			bool scaleDifficulty = ABTests.IsActive("scale_difficulty") && gamesPlayed >= starterGamesCount;

			//Question picking
			QuestionPickerProperties questionPickerProperties = new QuestionPickerProperties(scaleDifficulty, easyQuestionMode, themedQuestionInfo, questionsToPick); //The amount of questions to play with
			var chosenQuestions = themedQuestionInfo == null ? PickQuestions(ref questionPickerProperties) : PickThemedQuestions(ref questionPickerProperties);

			DoFinalQuestionChecks(chosenQuestions, ref questionPickerProperties);

			return chosenQuestions;
		}

		static void DoFinalQuestionChecks(List<Question> questions, ref QuestionPickerProperties properties)
		{
			//Can't pick SAME question twice, meaning if there are still nulls leftover, pick again
			for( int i = 0; i < QuestionCheckRetries; i++ )
			{
				// A short list gets questions at difficulty 7 appended to its end, with at most
				// QuestionCheckRetries attempts.
				if( properties.TotalQuestions > questions.Count )
				{
					questions.AddRange(QuestionStore.Pick(7, properties.TotalQuestions - questions.Count, false, true));
				}
				else
				{
					break;
				}
			}

			// Fill any remaining null questions with a question at the previous question's difficulty
			int nextDifficulty = 1;
			// Each null is refilled at the difficulty of the last non-null question seen before
			// it, or at 1 for leading nulls. Each slot gets up to QuestionCheckRetries tries, so
			// nulls can remain.
			for( int i = 0; i < questions.Count; ++i )
			{
				for( int j = 0; j < QuestionCheckRetries; j++ )
				{
					if( questions[i] == null )
					{
						questions[i] = QuestionStore.PickOne(nextDifficulty, true);
					}
					else
					{
						nextDifficulty = questions[i].Difficulty;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Walks difficulties in ascending order, so the list runs easiest to hardest. Each planned
		/// difficulty is padded with nulls up to its planned count, keeping positions aligned with
		/// the plan.
		/// </summary>
		static List<Question> PickQuestions(ref QuestionPickerProperties properties, bool themed = false)
		{
			var questions = new List<Question>();

			for( int difficulty = 1; difficulty < properties.QuestionsAtDifficulty.Length; difficulty++ )
			{
				if( properties.QuestionsAtDifficulty[difficulty] < 1 )
				{
					continue;
				}

				var questionsAtThisDifficulty = PickQuestionsAtDifficulty(difficulty, ref properties, themed);
				questions.AddRange(questionsAtThisDifficulty);

				for( int i = questionsAtThisDifficulty.Count; i < properties.QuestionsAtDifficulty[difficulty]; i++)
				{
					questions.Add(null);
				}
			}

			if( questions.Count != properties.TotalQuestions )
			{
             	Debug.LogErrorFormat("Inconsistency in picked questions: {0} Questions, but the original request was: {1}", questions.Count, properties.TotalQuestions);
			}

			return questions;
		}

		/// <summary>
		/// Both lists come from the same plan, so index i has the same difficulty in each. Randomly
		/// chosen normal slots are then overwritten with themed ones.
		/// </summary>
		static List<Question> PickThemedQuestions(ref QuestionPickerProperties properties)
		{
			var normalQuestions = PickQuestions(ref properties, false);
			var themedQuestions = PickQuestions(ref properties, true);

			// Now mix in some themed questions with a random distrib
			int themedQuestionCounter = 0;
			var possibleIndicies = ListExtensions.IndexList(properties.TotalQuestions);
			var numThemedQuestions = Mathf.Clamp(Gilbert.WinningRolls(properties.TotalQuestions, properties.ThemedQuestionInfo.Odds), properties.ThemedQuestionInfo.MinQuestions, properties.ThemedQuestionInfo.MaxQuestions);

			// Each index is tried at most once. A null themed slot is skipped without being
			// counted, so a short pack can end the loop below the target, which is then logged.
			while( !possibleIndicies.IsEmpty() && themedQuestionCounter < numThemedQuestions )
			{
				var chosenIndex = possibleIndicies.PickOne();
				possibleIndicies.Remove(chosenIndex);

				if( themedQuestions[chosenIndex] != null )
				{
					normalQuestions[chosenIndex] = themedQuestions[chosenIndex];
					themedQuestionCounter++;
				}
			}

			if( themedQuestionCounter < properties.ThemedQuestionInfo.MinQuestions )
			{
				Debug.LogErrorFormat("Inconsistency in themed questions picked: {0} Themed Questions, Min allowed: {1}", themedQuestionCounter, properties.ThemedQuestionInfo.MinQuestions);
			}

			return normalQuestions;
		}

		static List<Question> PickQuestionsAtDifficulty(int difficulty, ref QuestionPickerProperties properties, bool themed = false)
		{
			var questionsAtThisDifficulty = new List<Question>();

			var questionsToPick = properties.QuestionsAtDifficulty[difficulty];

			if( properties.EasyFTUE )
			{
				if( questionsToPick != 1 )
				{
					Debug.LogError(string.Format("FTUEQuestionMode was active but questionsToPick is {0} which was probably unintended", properties.QuestionsAtDifficulty[difficulty]));
				}

				int gamesPlayed = PlayerStats.GetUserInstance().GameCount;
				Question question = null;
				// Under FTUE version 4 with GameCount at 1, the difficulty 6 slot gets a fixed
				// question by id instead of a starter question.
				if( FTUEManager.Version == 4 && difficulty == 6 && gamesPlayed == 1 )
				{
					question = QuestionStore.GetQuestion(SHAKESPEARE_QUESTION);
				}
				else
				{
					question = FtueQuestionStore.PickStarterQuestions(difficulty, PlayerStats.GetUserInstance().GameCount + 1); //Plus 1 because games count is not incremented between the first and second game. This means the second game user will receive the third game questions.
				}

				if( question != null )
				{
					questionsAtThisDifficulty.Add(question);
					questionsToPick--;
				}
			}

			if( questionsToPick > 0 )
			{
				questionsAtThisDifficulty.AddRange(themed ? QuestionStore.PickFromPack(difficulty, properties.ThemedQuestionInfo.PackReferenceForLang, questionsToPick) : QuestionStore.Pick(difficulty, questionsToPick, SettingsStore.GetBool("prioritize_local_content")));
			}

			if( questionsAtThisDifficulty.Count < properties.QuestionsAtDifficulty[difficulty] )
			{
				Debug.LogError(string.Format("Picked {0} questions at difficulty {1} but was requested {2} at this difficulty", questionsAtThisDifficulty.Count, difficulty, properties.QuestionsAtDifficulty[difficulty]));
			}

			return questionsAtThisDifficulty;
		}

		#region Scale Difficulty A/B Test logic
		static void ScaleQuestionDifficulties(ref QuestionPickerProperties properties)
		{

			int numStageTiers = StageStore.All(stage => stage.IsCampaignStage).First().QuestionTierValues.Cash.Length;

			float avgCorrectQuestions = PlayerStats.GetUserInstance().AverageCorrectQuestions;

			float targetCorrectQuestions = SettingsStore.GetFloat("scale_difficulty.target_correct_questions");
			//CurveTargetCorrectQuestions (if active) starts targetCorrectQuestions higher for easier questions at first, then lowers it after an easier difficulty protection period in the opening games.
			if( ABTests.IsActive("question_difficulty_curve") )
			{
				CurveTargetCorrectQuestions(ref targetCorrectQuestions);
			}
			//Derived variables
			float ratioToDesiredNumberOfRightAnswersPerGame = avgCorrectQuestions / targetCorrectQuestions * numStageTiers;

			//This is the difficulty Adjustment we need
			int difficultyAdjustmentNum = Mathf.FloorToInt(numStageTiers - ratioToDesiredNumberOfRightAnswersPerGame);

			//We clamp the adjustment so it isn't too chunky
			difficultyAdjustmentNum = Mathf.Clamp(difficultyAdjustmentNum, -10, 10);

			// Example with 15 tiers and a target of 8: an average of 6 gives 6 / 8 * 15 = 11.25,
			// an adjustment of floor(3.75) = 3, and a top difficulty of 12. An average of 10 gives
			// 18.75, an adjustment of -4, and a bottom difficulty of 5. Zero leaves the range
			// unchanged.
			if( difficultyAdjustmentNum > 0 )
			{
				properties.ScaledMaxDifficulty = numStageTiers - difficultyAdjustmentNum;
			}
			else if( difficultyAdjustmentNum < 0 )
			{
				properties.ScaledMinDifficulty = 1 + Mathf.Abs(difficultyAdjustmentNum);
			}
		}

		/// <summary>
		/// Lowers the target linearly from the initial value, and leaves it unchanged once
		/// games_to_target_correct_questions is passed. Example: initial 10, target 8, 2 easy games
		/// and 12 target games give 0.2 per game, so at 5 games played the target is 10 - 0.2 * 2 =
		/// 9.6.
		/// </summary>
		static void CurveTargetCorrectQuestions(ref float targetCorrectQuestions)
		{
			int gamesPlayed = PlayerStats.GetUserInstance().GameCount;
			int numberOfEasyQuestionGames = SettingsStore.GetInt("question_difficulty.easy_question_games");
			int numberOfGamesToTargetCorrectQuestions = SettingsStore.GetInt("question_difficulty.games_to_target_correct_questions");
			if( gamesPlayed > numberOfGamesToTargetCorrectQuestions ) return;
			float initialTargetCorrectQuestions = SettingsStore.GetFloat("question_difficulty.initial_target_correct_questions");
			float correctQuestionsToSubtractPerGame = (initialTargetCorrectQuestions - targetCorrectQuestions) / (numberOfGamesToTargetCorrectQuestions - numberOfEasyQuestionGames);
			targetCorrectQuestions = initialTargetCorrectQuestions - (correctQuestionsToSubtractPerGame * (gamesPlayed - numberOfEasyQuestionGames - 1));
		}

		#endregion

	}
}
