/*
 * Creates the player_data table, which holds JSON text per model and reference. Its composite
 * primary key allows only one row for each model and reference pair.
 */
using Mono.Data.Sqlite;

public class AddPlayerDataTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"CREATE TABLE player_data (
                            model TEXT NOT NULL,
                            reference TEXT NOT NULL,
                            json TEXT NOT NULL,
                            PRIMARY KEY (model, reference)
                            );";

        command.ExecuteNonQuery();
    }
}
