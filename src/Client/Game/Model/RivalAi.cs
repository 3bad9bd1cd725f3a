using Game;
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities;
using Random = System.Random;

namespace Game
{
	public static class RivalAi
	{
		public struct RivalProgress
		{
			public readonly long Xp;
			public readonly long CurrentScore;
			public readonly List<Pair<DateTime, int>> ScorePostSchedule;

			public RivalProgress(long xp, long currentScore, List<Pair<DateTime, int>> scorePostSchedule)
			{
				Xp = xp;
				CurrentScore = currentScore;
				ScorePostSchedule = scorePostSchedule;
			}
		}

		public static RivalProgress GetUpdatedProgress(DateTime currentTime, DateTime rivalryStartTime, DateTime rivalryEndTime, long initialXp, long targetScore, float playerWinRateAtRivalryStart, float playerAvgCorrectQsAtRivalryStart, int savedRandomSeed)
		{
			Random SavedRandom = new Random(savedRandomSeed);

			//Calculate Rival final score.
			List<int> Posts = new List<int>();
			int TargetScore = (int)targetScore.RoundTo(100);
			Stage MaxUnlockedStage = StageStore.GetMaxUnlockedStage(LevelStore.GetLevel(initialXp));

			int MaxPayOut = MaxUnlockedStage.MaxCoinPayout();
			int PayOutBasedOnPlayerPerformance = MaxUnlockedStage.CoinPayoutForTier(Mathf.CeilToInt(playerAvgCorrectQsAtRivalryStart));
			float minScoreMultiplier = SettingsStore.GetFloat("rivals_event.ai.score.min_mod");
			float maxScoreMultiplier = SettingsStore.GetFloat("rivals_event.ai.score.max_mod");
			float minLossMultiplier = SettingsStore.GetFloat("rivals_event.ai.loss_rate.min_mod");
			float maxLossMultiplier = SettingsStore.GetFloat("rivals_event.ai.loss_rate.max_mod");
			float minPostTimeMultiplier = SettingsStore.GetFloat("rivals_event.ai.score_post_time.min_mod");
			float maxPostTimeMultiplier = SettingsStore.GetFloat("rivals_event.ai.score_post_time.max_mod");
			TimeSpan earliestAllowableTimeAfterStartTimeToPostFirstScore = new TimeSpan(0, SettingsStore.GetInt("rivals_event.ai.score_post_time.earliest_allowable_mins_after_start_time_to_post_first_score"), 0);
			TimeSpan latestAllowableTimeAfterStartTimeToPostFirstScore = new TimeSpan(0, SettingsStore.GetInt("rivals_event.ai.score_post_time.latest_allowable_mins_after_start_time_to_post_first_score"), 0);
			TimeSpan earliestAllowableTimeBeforeEndTimeToPostLastScore = new TimeSpan(0, SettingsStore.GetInt("rivals_event.ai.score_post_time.earliest_allowable_mins_before_end_time_to_post_last_score"), 0);
			TimeSpan latestAllowableTimeBeforeEndTimeToPostLastScore = new TimeSpan(0, SettingsStore.GetInt("rivals_event.ai.score_post_time.latest_allowable_mins_before_end_time_to_post_last_score"), 0);

			DateTime projectedEventStartTime = rivalryStartTime + new TimeSpan(SavedRandom.Next(earliestAllowableTimeAfterStartTimeToPostFirstScore.Ticks, latestAllowableTimeAfterStartTimeToPostFirstScore.Ticks));
			DateTime projectedEventEndTime = rivalryEndTime - new TimeSpan(SavedRandom.Next(latestAllowableTimeBeforeEndTimeToPostLastScore.Ticks, earliestAllowableTimeBeforeEndTimeToPostLastScore.Ticks));

			// generate all the post scores
			while( TargetScore > 0 )
			{
				int minPostScore = Mathf.CeilToInt(minScoreMultiplier * PayOutBasedOnPlayerPerformance);
				int maxPostScore = Mathf.CeilToInt(maxScoreMultiplier * PayOutBasedOnPlayerPerformance);

				int post = SavedRandom.Next(minPostScore, maxPostScore + 1);
				post = Mathf.Clamp(post.RoundTo(100), 0, MaxPayOut);
				post = Mathf.Min(post, TargetScore);
				Posts.Add(post);
				TargetScore -= post;
			}

			// add losses
			int count = Posts.Count;
			int minLoss = Mathf.CeilToInt(count * playerWinRateAtRivalryStart * minLossMultiplier);
			int maxLoss = Mathf.CeilToInt(count * playerWinRateAtRivalryStart * maxLossMultiplier);
			int numberOfLoss = SavedRandom.Next(minLoss, maxLoss);
			for( int i = 0; i < numberOfLoss; i++ )
			{
				Posts.Add(0);
			}

			// shuffle
			Posts.Shuffle(SavedRandom);

			// Figure out what time gap seems appropriate for posting each score, based off the number of scores and the event duration, with some shake.
			// Pair each score with a time, given the time gaps we've comes up with
			List<DateTime> postTimes = new List<DateTime>();
			var postGaps = projectedEventEndTime - projectedEventStartTime;
			var postGap = new TimeSpan(postGaps.Ticks / Mathf.Max(1, Posts.Count - 1));
			long minPostGapTime = (long)(postGap.Ticks * minPostTimeMultiplier);
			long maxPostGapTime = (long)(postGap.Ticks * maxPostTimeMultiplier);
			DateTime currentPostTime = projectedEventStartTime;

			for( int i = 0; i < Posts.Count; i++ )
			{
				DateTime postTime = currentPostTime + new TimeSpan(SavedRandom.Next(minPostGapTime, maxPostGapTime));
				postTimes.Add(postTime);
				currentPostTime = postTime;
			}

			// Match up post times and scores and sort them
			var newPostTimeScorePairs = new List<Pair<DateTime, int>>();
			var latestStorePostTime = new DateTime(postTimes.Map(time => time.Ticks).DefaultIfEmpty().Max());
			var earliestStorePostTime = new DateTime(postTimes.Map(time => time.Ticks).DefaultIfEmpty().Min());
		
			for( int i = 0; i < postTimes.Count; i++ )
			{
				DateTime postTime = postTimes[i];
				int postScore = Posts[i];

				float pct = Gilbert.InverseLerpLong(latestStorePostTime.Ticks, earliestStorePostTime.Ticks, postTime.Ticks);
				DateTime adjustedPostTime = new DateTime(Gilbert.LerpLong(projectedEventStartTime.Ticks, projectedEventEndTime.Ticks, pct));

				newPostTimeScorePairs.Add(new Pair<DateTime, int>(adjustedPostTime, postScore));
			}

			newPostTimeScorePairs.Sort((timeScorePair1, timeScorePair2) => timeScorePair1.First.Ticks.CompareTo(timeScorePair2.First.Ticks));

			// Determine which scores should actually be included in the user's current score and xp
			long currentScore = 0;
			long currentXp = initialXp;
			foreach( var postTimeScorePair in newPostTimeScorePairs )
			{
				// Determine whether the player has seen this score yet, and if so, include it and the associated Xp in their total
				if( postTimeScorePair.First <= currentTime )
				{
					currentScore += postTimeScorePair.Second;
					currentXp += MaxUnlockedStage.XpReward;
				}
			}

			return new RivalProgress(currentXp, currentScore, newPostTimeScorePairs);
		}

		public static long GenerateTargetScore(int targetGames, int playerLevel, int rivalryWinDelta, float playerAvgCorrectQuestions, float playerPvPWinRate)
		{
			// XP 
			long playerXp = LevelStore.XpRequired(playerLevel);
			Stage playerHighestUnlockedStage = StageStore.GetMaxUnlockedStage(playerLevel);

			// calculate a potential score assuming the player played MaxUnlockedStage with PlayerAvgCorrectQuestions
			// Coin Payout 
			int remainingGames = targetGames;
			long correctQuestionCoinPayout = 0;
			Stage stage = playerHighestUnlockedStage;
			long xpSoFar = playerXp;
			while( remainingGames > 0 )
			{
				Stage nextStage = StageStore.GetNextUnlockedStage(stage.UnlockLevel);

				bool isMaxStage = nextStage == null;
				int coinPayout = stage.CoinPayoutForTier(Mathf.CeilToInt(playerAvgCorrectQuestions));

				if( isMaxStage )
				{
					correctQuestionCoinPayout += remainingGames * coinPayout;
					remainingGames = 0;
					break;
				}

				long xpRequired = LevelStore.XpRequired(nextStage.UnlockLevel) - xpSoFar;
				int gamesPlayedOnStage = Mathf.Min(remainingGames, Mathf.CeilToInt(xpRequired / (float)stage.XpReward));

				correctQuestionCoinPayout += gamesPlayedOnStage * coinPayout;
				remainingGames -= gamesPlayedOnStage;

				xpSoFar += stage.XpReward * gamesPlayedOnStage;

				stage = nextStage;
			}

			// Push a random amount of ‘wins’ from 0-x the score they would receive if they won every game. The purpose of this variance is to make both wins and losses more exciting, and make score-range predictions for the player less reliable.
			float minModifier = SettingsStore.GetFloat("rivals_event.target_score.min_modifier");
			float maxModifier = SettingsStore.GetFloat("rivals_event.target_score.max_modifier");
			float winRateDeltaOffset = SettingsStore.GetFloat("rivals_event.target_score.win_rate_delta_offset");

			float calculatedMinModifier = Mathf.Max(0.01f, minModifier + rivalryWinDelta * winRateDeltaOffset);
			float calculatedMaxModifier = Mathf.Max(0.01f, maxModifier + rivalryWinDelta * winRateDeltaOffset);

			long winningCoinPayoutForTargetGames = Gilbert.Rand.Next((long)Mathf.Ceil(correctQuestionCoinPayout * calculatedMinModifier), (long)Mathf.Ceil(correctQuestionCoinPayout * calculatedMaxModifier));

			//Apply player performance modifier to keep the rival target score (and therefore the variance of scores) in a realistic range.
			long finalCoinPayoutForAIWithLowVariance = (long)(winningCoinPayoutForTargetGames * playerPvPWinRate);
			
#if UNITY_EDITOR
			Debug.Log("AI Score: = " + finalCoinPayoutForAIWithLowVariance);
			Debug.Log("playerWinRateAtRivalryStart = " + playerPvPWinRate);
			Debug.Log("PlayerAvgCorrectQsAtRivalryStart = " + playerAvgCorrectQuestions);
#endif
			return finalCoinPayoutForAIWithLowVariance.RoundTo(100);
		}
	}
}
