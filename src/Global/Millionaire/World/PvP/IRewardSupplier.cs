namespace Game
{
    // Works out what a game gives the player (and the opponent) from where the ladder ended.
    public interface IRewardSupplier
    {
        RewardSupplierOutput GetGameEndRewards(Logic logic);
    }
}
