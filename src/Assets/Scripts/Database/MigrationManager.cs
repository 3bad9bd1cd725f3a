using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;

public static class MigrationManager
{
  /// <summary>
  /// Keys are stored in the timestamp column, and their sort order is the run order. Must be set
  /// through AddMigrations before Migrate is called.
  /// </summary>
  private static SortedDictionary<string, IMigration> migrationsDict;

  public static void AddMigrations(SortedDictionary<string, IMigration> dict)
  {
    migrationsDict = dict;
  }

  /// <summary>
  /// Runs any inserts, updates, or selects that are needed when updating an existing
  /// player's database.
  /// </summary>
  public static void Migrate(SqliteConnection connection, SqliteCommand command)
  {
    command.CommandText = "PRAGMA user_version";
    SqliteDataReader reader = command.ExecuteReader();
    reader.Read();
    int databaseVersion = reader.GetInt32(0);
    reader.Close();

    CreateMigrationsTableIfDoesntExist(command);
    HashSet<string> previousMigrations = new HashSet<string>();
    command.CommandText = "SELECT * FROM migrations;";

    using (SqliteDataReader migrationsResultsReader = command.ExecuteReader())
    {
      while (migrationsResultsReader.Read())
      {
        previousMigrations.Add(migrationsResultsReader.GetString(0));
      }
    }
    
    int migrationVersion = 0;
    foreach (KeyValuePair<string, IMigration> entry in migrationsDict)
    {
      // 1-based position among all entries, skipped ones included. With user_version 2, the first
      // two entries, if unrecorded, are tagged without being run.
      migrationVersion++;
      if (previousMigrations.Contains(entry.Key))
      {
        continue;
      }
      command.Transaction = connection.BeginTransaction();
      
      if (migrationVersion > databaseVersion)
      {
        entry.Value.Migrate(command);
      }
      TagMigrationComplete(command, entry.Key);
      command.Transaction.Commit();
    }
  }
  
  private static void CreateMigrationsTableIfDoesntExist(SqliteCommand command)
  {
    command.CommandText = @"CREATE TABLE IF NOT EXISTS migrations (
                              timestamp TEXT PRIMARY KEY NOT NULL
                            );";
    
    command.ExecuteNonQuery();
  }

  private static void TagMigrationComplete(SqliteCommand command, string timestamp)
  {
    command.CommandText = "INSERT OR IGNORE INTO migrations (timestamp) VALUES (@timestamp);";
    command.Parameters.AddWithValue("@timestamp", timestamp);
    command.ExecuteNonQuery();
    // Clearing keeps the shared command free of a stale @timestamp for later statements.
    command.Parameters.Clear();
  }
}
