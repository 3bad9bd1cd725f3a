using System;
using System.Collections.Generic;

namespace Model
{
    // What the player bought of each power-up during this game. A power-up paid with hard currency instead of
    // an owned item is an impulse purchase; each one raises the in-game price of the next by the power-up's scale.
    public class PowerUpTracker
    {
        public class Entry
        {
            public int ImpulsePurchaseCount { get; private set; }

            public void IncrementImpulsePurchaseCount()
            {
                ImpulsePurchaseCount++;
            }
        }

        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        // The prices need only how many impulse purchases were made, not at which question (activeQuestionIndex).
        public PowerUpTracker(Func<int> activeQuestionIndex)
        {
        }

        public Entry this[PowerUp powerUp]
        {
            get
            {
                Entry entry;
                if (!entries.TryGetValue(powerUp.Reference, out entry))
                {
                    entry = new Entry();
                    entries[powerUp.Reference] = entry;
                }
                return entry;
            }
        }

        public int CalcInGameCostForPowerup(PowerUp powerUp)
        {
            int purchases = this[powerUp].ImpulsePurchaseCount;
            switch (powerUp.ScaleType)
            {
                case PowerUp.CostScaleType.Linear:
                    return powerUp.BaseCost + powerUp.LinearCostScale * purchases;
                case PowerUp.CostScaleType.Exponential:
                    return (int)Math.Round(powerUp.BaseCost * Math.Pow(powerUp.ExponentialCostScale, purchases));
                default:
                    return powerUp.BaseCost;
            }
        }
    }
}
