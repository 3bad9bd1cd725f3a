/*
 * Creates the question_packs table, keyed by reference, with a required locale and an
 * active_version that starts at 0.
 */
using Mono.Data.Sqlite;

public class AddQuestionPackTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"CREATE TABLE question_packs (
                            reference TEXT PRIMARY KEY NOT NULL,
                            locale TEXT NOT NULL,
                            active_version INTEGER NOT NULL DEFAULT 0
                            );";

        command.ExecuteNonQuery();
    }
}
