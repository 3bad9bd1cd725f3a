/*
 * Adds a mode check for whether the active question is an unsafe tier reached after passing a safe
 * one.
 */
using Game;

public static class IModeExtensions
{
    /// <summary>
    /// Under the FTUE version checked first, only the tier just before counts. Otherwise flags
    /// F,T,F before unsafe index 3 give true, but F,T before index 2 give false.
    /// </summary>
    public static bool UnsafeQuestionReachedAfterMilestone(this IMode mode, int activeQuestionIndex)
    {
        if (FTUEManager.Version == 4)
        {
            return activeQuestionIndex > 0 && mode.TierInfos[activeQuestionIndex - 1].IsSafe;
        }

        if (mode.TierInfos[activeQuestionIndex].IsSafe)
        {
            return false;
        }

        bool milestoneReached = false;
        for (int i = 0; i < activeQuestionIndex; i++)
        {
            if (mode.TierInfos[i].IsSafe)
            {
                milestoneReached = true;
            }
            else if (milestoneReached)
            {
                return true;
            }
        }

        return false;
    }
}
