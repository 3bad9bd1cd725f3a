using Mono.Data.Sqlite;

/// <summary>
/// One step of the database schema, run once by MigrationManager inside its own transaction.
/// </summary>
public interface IMigration {
    void Migrate(SqliteCommand command);
}
