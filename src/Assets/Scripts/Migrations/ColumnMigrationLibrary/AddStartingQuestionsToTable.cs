/*
 * Adds a non-null integer starting_question column to questions, with existing rows given 0.
 */
using Mono.Data.Sqlite;

public class AddStartingQuestionsToTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"ALTER TABLE questions ADD COLUMN starting_question INTEGER NOT NULL DEFAULT 0";

        command.ExecuteNonQuery();
    }
}
