/*
 * Creates the questions table and then, in the same step, seeds it through
 * QuestionStore.LoadInitialQuestions. The seeding has to follow the CREATE TABLE. The later
 * migrations that alter questions depend on this one having run first.
 */
using Mono.Data.Sqlite;

public class AddQuestionTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"CREATE TABLE questions (
                            reference TEXT PRIMARY KEY NOT NULL,
                            difficulty INTEGER NOT NULL DEFAULT 0,
                            clue TEXT NOT NULL,
                            answers TEXT NOT NULL,
                            subject TEXT NOT NULL,
                            seen BOOLEAN NOT NULL DEFAULT 0
                            );";

        command.ExecuteNonQuery();

        QuestionStore.LoadInitialQuestions(false);
    }
}
