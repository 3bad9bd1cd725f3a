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
            private readonly Func<int> activeQuestionIndex;
            private readonly List<int> impulsePurchaseQuestionIndices = new List<int>();

            public Entry(Func<int> activeQuestionIndex)
            {
                this.activeQuestionIndex = activeQuestionIndex;
            }

            public int ImpulsePurchaseCount { get { return impulsePurchaseQuestionIndices.Count; } }

            public void IncrementImpulsePurchaseCount()
            {
                impulsePurchaseQuestionIndices.Add(activeQuestionIndex());
            }
        }

        private readonly Func<int> activeQuestionIndex;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        public PowerUpTracker(Func<int> activeQuestionIndex)
        {
            this.activeQuestionIndex = activeQuestionIndex;
        }

        public Entry this[PowerUp powerUp]
        {
            get
            {
                Entry entry;
                if (!entries.TryGetValue(powerUp.Reference, out entry))
                {
                    entry = new Entry(activeQuestionIndex);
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
