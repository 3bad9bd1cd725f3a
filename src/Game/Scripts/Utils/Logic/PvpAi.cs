/*
 * Decides how many questions the PvP AI opponent answers correctly. It scales the player's average
 * correct count by how their win rate compares with the stage's target win rate, then adds their
 * win/lose streak. An optional A/B test shifts the range by the player's global RTP, and the final
 * count is rolled at random within the range.
 */
using Model;
using UnityEngine;

namespace Game
{
    public static class PvpAi
    {
        public const string USE_HUS_WIN_RATE_FOR_JOURNEY_MODE_KEY = "use_hus_win_rate_for_journey_mode";

        /// <summary>
        /// If the player wins more than the target, the rounded-up scaled average becomes the floor
        /// and the ceiling is 1.5 times that. Otherwise the rounded-down value becomes the ceiling
        /// and the floor is half of it. For example, a win rate of 0.6 against a target of 0.5 with
        /// an average of 8 and no streak gives 1.2 * 8 = 9.6, so min 10 and max 15.
        /// </summary>
        public static int GetNumberOfCorrectAiAnswers(int numQuestions, Stage playingStage, Stage hus)
        {
            PvpData pvpData = PvpData.GetUserInstance();
            float targetWinRate = GetTargetWinRate(playingStage, hus);

            float multiplier = pvpData.PvpPlayerWinRate / targetWinRate;
            
            int minNumberCorrect;
            int maxNumberCorrect;

            if (multiplier > 1f)
            {
                minNumberCorrect = Mathf.CeilToInt(pvpData.PvpAvgCorrectQuestions * multiplier) + pvpData.PvpWinLoseStreak;
                maxNumberCorrect = Mathf.CeilToInt(minNumberCorrect * 1.5f);
            }
            else
            {
                maxNumberCorrect = Mathf.FloorToInt(pvpData.PvpAvgCorrectQuestions * multiplier) + pvpData.PvpWinLoseStreak;
                minNumberCorrect = Mathf.FloorToInt(maxNumberCorrect * 0.5f);
            }

            if (ABTests.IsActive("use_global_rtp_for_pvp_ai"))
            {
                int rtpTargetModifier = CalculateRtpTargetModifier(PlayerStats.GetUserInstance().GlobalRtp);
                minNumberCorrect += rtpTargetModifier;
                maxNumberCorrect += rtpTargetModifier;
            }

            minNumberCorrect = Mathf.Clamp(minNumberCorrect, 0, numQuestions);
            maxNumberCorrect = Mathf.Clamp(maxNumberCorrect, 0, numQuestions);

            // Unity's integer Random.Range excludes its upper bound, so the +1 lets
            // maxNumberCorrect itself be drawn.
            return Random.Range(minNumberCorrect, maxNumberCorrect + 1);
        }

        public static float GetTargetWinRate(Stage playingStage, Stage hus)
        {
            // Campaign stages use the hus stage's win rate when the setting is on. Scaled
            // non-campaign stages multiply their own rate by the hus rate, so 0.5 and 0.8 give
            // 0.4.
            bool useHusWinRate = SettingsStore.GetBool(USE_HUS_WIN_RATE_FOR_JOURNEY_MODE_KEY) && playingStage.IsCampaignStage;

            float winRate = useHusWinRate ? hus.WinRate : playingStage.WinRate;
            
            if (playingStage.WinRateScaledByHus && !playingStage.IsCampaignStage)
            {
                winRate *= hus.WinRate;
            }
            
            return winRate;
        }

        /// <summary>
        /// Converts how far the global RTP is above or below target into whole steps of
        /// rtp_modifier, cut toward zero. A global RTP of 1.5 against a target of 1.0 with a step
        /// of 0.25 gives 2, and 0.9 gives -0.4, which becomes 0.
        /// </summary>
        public static int CalculateRtpTargetModifier(float globalRtp)
        {
            float targetStageRtp = SettingsStore.GetFloat("target_stage_rtp");
            float rtpModifier = SettingsStore.GetFloat("rtp_modifier");

            float rtpDifference = globalRtp - targetStageRtp;
            int result = (int)(rtpDifference / rtpModifier);

            return result;
        }
    }
}
