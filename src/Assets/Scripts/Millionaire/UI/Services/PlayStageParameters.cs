/*
 * Bundles the stage to play with an optional themed bet, which stays null when no bet is passed.
 */
using Model;

namespace Game {
    public class PlayStageParameters {
        public readonly Stage Stage;
        public readonly ThemedStageBet Bet;

        public PlayStageParameters(Stage stage, ThemedStageBet bet = null)
        {
            this.Stage = stage;
            this.Bet = bet;
        }
    }
}
