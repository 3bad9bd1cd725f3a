/*
 * Carries one power-up use to subscribers in one of three shapes: a plain power-up, an expert use
 * with its response, or a friend-expert response.
 */
using Model;
using static Game.PowerUps;
using UnityEngine;

namespace Game
{
    // struct to combine all the data that goes into a ILogicSubscriber.PowerUpUsed call. Keeps the function signature small and lighter
    public struct UsedPowerUpData
    {
        public readonly PowerUp PowerUp;
        public readonly bool UsedPowerUpItem;
        public readonly PlayerExpert Expert;
        public readonly PowerUps.ExpertResponse ExpertResponse;
        public readonly FriendExpertResponse FriendResponse;
        public readonly string LoggingRoundReference;
        public readonly bool FreePowerUp;
        public readonly int PriceIfCharged;

        /// <summary>
        /// Base constructor. It assigns every readonly field and leaves the expert and friend
        /// fields null; that null state is how consumers recognise a plain use.
        /// </summary>
        public UsedPowerUpData(PowerUp powerUp, bool usedPowerUpItem, int priceIfCharged, string loggingRoundReference, bool free = false)
        {
            PowerUp = powerUp;
            UsedPowerUpItem = usedPowerUpItem;
            FreePowerUp = free;
            PriceIfCharged = priceIfCharged;
            Expert = null;
            ExpertResponse = null;
            FriendResponse = null;
            LoggingRoundReference = loggingRoundReference;
        }

        /// <summary>
        /// Chains to the base constructor, then fills in the expert and its response.
        /// </summary>
        public UsedPowerUpData(PowerUp powerUp, PlayerExpert expert, PowerUps.ExpertResponse expertResponse, bool usedPowerUpItem, int priceIfCharged, string loggingRoundReference, bool free = false) : this(powerUp, usedPowerUpItem, priceIfCharged, loggingRoundReference, free)
        {
            Expert = expert;
            ExpertResponse = expertResponse;
        }

        /// <summary>
        /// A friend use is always recorded as not an item, with a price of 0.
        /// </summary>
        public UsedPowerUpData(PowerUp powerUp, FriendExpertResponse friendResponse, string loggingRoundReference, bool free = false) : this(powerUp, false, 0, loggingRoundReference, free)
        {
            FriendResponse = friendResponse;
        }
    }
}
