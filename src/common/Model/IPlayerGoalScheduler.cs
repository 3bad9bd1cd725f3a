namespace Model
{
  // Keeps a set of player goals fresh: when due, retires the old goals and picks new ones.
  public interface IPlayerGoalScheduler
  {
    bool IsReadyForUpdate(User user, PlayerStats playerGameStats);

    void UpdateIfNecessary(User user, PlayerStats playerGameStats);
  }
}
