/*
 * Splits tie rewards between the player and the opponent. The player's soft currency share is read
 * from the pvp.player_tie_score setting on every access, and the opponent gets the complement.
 * Each share is cut to a whole number, so a total of 999 at 0.5 gives 499 each, and 1 coin is
 * given to neither side. Both sides receive the same gift box reference.
 */
namespace Game
{
    public class PvPTieGameRewardsDistributor
    {
        public PvPTieGameRewardsDistributor()
        {
        }

        float PlayerTiePortion => SettingsStore.GetFloat("pvp.player_tie_score");
        float OpponentTiePortion => 1f - PlayerTiePortion;

        public int GetPlayerPortionOfSoftCurrency(int totalSoftCurrency)
        {
            return (int)(totalSoftCurrency * PlayerTiePortion);
        }

        public int GetOpponentPortionOfSoftCurrency(int totalSoftCurrency)
        {
            return (int)(totalSoftCurrency * OpponentTiePortion);
        }

        public string GetPlayerPortionOfGiftBox(string giftBoxReference)
        {
            return giftBoxReference;
        }

        public string GetOpponentPortionOfGiftBox(string giftBoxReference)
        {
            return giftBoxReference;
        }
    }
}
