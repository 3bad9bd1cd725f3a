/*
 * Adds a non-null text pack_reference column to questions, with existing rows taking the declared
 * default.
 */
using Mono.Data.Sqlite;

public class AddPackReferenceToQuestionTable : IMigration {
    public void Migrate(SqliteCommand command) {
        command.CommandText =
            @"ALTER TABLE questions ADD COLUMN pack_reference TEXT NOT NULL default ''";

        command.ExecuteNonQuery();
    }
}
