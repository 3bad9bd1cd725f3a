/*
 * Accumulates gems charged for power-ups during a PvP game. At game end, it passes that total, the
 * result, stage, costs, level, winnings and correct-answer count to the user's PvP stats in one
 * update.
 */
using Model;

namespace Game {
    public class PvPStatsUpdater : DefaultLogicSubscriber {
        User user;
        string stageReference;
        int powerupImpulseGemsUsedInGame;
        ItemAmounts stageCosts;
        
        public
        PvPStatsUpdater(User user, string stageReference, ItemAmounts stageCosts)
        {
            this.user = user;
            this.stageReference = stageReference;
            this.powerupImpulseGemsUsedInGame = 0;
            this.stageCosts = stageCosts;
        }

        public override void
        PowerUpUsed(UsedPowerUpData data, ActiveQuestion activeQuestion) {
            // Adds a power-up's price only when it is an item and both UsedPowerUpItem and
            // FreePowerUp are false; for example, two such uses at 5 add up to 10.
            if (data.PowerUp.IsItem && !data.UsedPowerUpItem && !data.FreePowerUp) {
                powerupImpulseGemsUsedInGame += data.PriceIfCharged;
            }
        }

        public override void
        GameEnd(Logic logic, ResultsData resultsData)
        {
            PvpData statsData = PvpData.GetUserInstance();
            statsData.UpdateAllPvpStats(resultsData.ResultType, this.stageReference, this.stageCosts, this.user.Level, resultsData.TotalSoftCurrency, powerupImpulseGemsUsedInGame, logic.NumberOfQuestionsAnsweredCorrectly);
        }
    }
}
