/*
 * Adds a non-null text locale column to questions, with existing rows taking the declared default.
 */
using Mono.Data.Sqlite;

public class AddLocaleToQuestionTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"ALTER TABLE questions ADD COLUMN locale TEXT NOT NULL default ''";

        command.ExecuteNonQuery();
    }
}
