/*
 * Carries the player's rewards and optionally the opponent's, which default to null when the match
 * has no opponent reward.
 */
using Model;

namespace Game
{
    public struct RewardSupplierOutput
    {
        public readonly Rewards PlayerRewards;
        public readonly Rewards OpponentRewards;

        public RewardSupplierOutput(Rewards playerRewards, Rewards opponentRewards = null)
        {
            PlayerRewards = playerRewards;
            OpponentRewards = opponentRewards;
        }
    }
}
