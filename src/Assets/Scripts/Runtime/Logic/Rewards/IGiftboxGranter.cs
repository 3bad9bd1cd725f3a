namespace Game {
    // Grants a game's gift box into a free cell; the results screen asks again once a cell frees up.
    public interface IGiftboxGranter {
        bool GrantGiftBox(Rewards rewards, int finalTierIndex, string giftboxAffectedByVipMilestonePerk);
    }
}
