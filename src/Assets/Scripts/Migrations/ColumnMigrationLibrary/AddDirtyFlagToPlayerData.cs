/*
 * Adds a non-null integer dirty column to player_data, with existing rows given 1.
 */
using Mono.Data.Sqlite;

public class AddDirtyFlagToPlayerData : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"ALTER TABLE player_data ADD COLUMN dirty INTEGER NOT NULL DEFAULT 1";

        command.ExecuteNonQuery();
    }
}
