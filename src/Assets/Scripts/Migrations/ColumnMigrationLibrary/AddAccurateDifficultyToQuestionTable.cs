/*
 * Adds a non-null integer accurate_difficulty column to questions, with existing rows given 0.
 */
using Mono.Data.Sqlite;

public class AddAccurateDifficultyToQuestionTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"ALTER TABLE questions ADD COLUMN accurate_difficulty INTEGER NOT NULL default 0";

        command.ExecuteNonQuery();
    }
}
