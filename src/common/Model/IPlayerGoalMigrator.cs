namespace Model
{
  // Moves the expiry of a scheduler's running goals onto the universal roll over time (PlayerDataMigrator, 22.0.0).
  public interface IPlayerGoalMigrator
  {
    void MigrateAllAssociatedPlayerGoalsIfNecessary();
  }
}
