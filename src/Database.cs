/*
 * Persists attributed model objects in one SQLite file and routes every command through a single
 * background worker thread. Callers build SqliteCommands on the shared connection and either queue
 * them and return at once (writes, savepoints) or queue them and block until the worker has opened
 * a data reader (reads). The queue, the readRequested flag, the shared reader and two
 * AutoResetEvents are the state that caller threads and the worker share. Table and column names
 * come from SQLiteTableNameAttribute and SQLiteColumnNameAttribute, read by reflection in ReadRow
 * and Save to map rows to objects and back. Load must run before any other call, and each returned
 * reader must be closed before the next command can execute.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using VelrilixServices;
using UnityEngine;

public static class Database
{
    /// <summary>
    /// Lazily defaults to database.sqlite under Application.persistentDataPath. Load in test mode
    /// assigns dbPath first, so from then on the getter returns the test file, even after Close.
    /// </summary>
    public static string DBPath
    {
        get
        {
            if (string.IsNullOrEmpty(dbPath))
            {
                dbPath = Path.Combine(Application.persistentDataPath, "database.sqlite");
            }
            return dbPath;
        }
    }

    /// <summary>
    /// Counts commands queued but not yet dequeued by the worker; a command the worker is running
    /// is no longer counted.
    /// </summary>
    public static int QueueLength
    {
        get
        {
            return commandQueue.Count;
        }
    }

    /// <summary>
    /// Opens the connection and starts the worker. A second call while loaded returns at once;
    /// Close resets the flag so Load can run again.
    /// </summary>
    public static void Load(bool testMode = false)
    {
        if (loaded)
        {
            return;
        }

        if (testMode)
        {
            // Test mode switches to a separate file and deletes it, so every test load starts from
            // an empty database that CreateDb then recreates.
            dbPath = Path.Combine(Application.persistentDataPath, "database_test.sqlite");
            File.Delete(dbPath);
        }
        CreateDb();
        // Version=3 selects the SQLite 3 file format for Mono.Data.Sqlite.
        connection = new SqliteConnection("Data Source=" + DBPath + ";Version=3;");
        connection.Open();
        ExecutePragmas();

        // perform any migrations 
        var tempTransaction = connection.CreateCommand();
        // MigrationManager receives the open connection and a fresh command created on it, before
        // the worker starts.
        MigrationManager.Migrate(connection, tempTransaction);

        loaded = true;
        // From here on, commands built by the public methods are executed by ProcessQueue on this
        // thread.
        worker = new Thread(ProcessQueue);
        worker.Start();
    }

    /// <summary>
    /// Setting closing and then signalling wakes a waiting worker. ProcessQueue returns only when
    /// the queue is empty, so commands still queued run before Join returns and the connection
    /// closes.
    /// </summary>
    public static void Close()
    {
        closing = true;
        commandPresent.Set();
        worker.Join();
        connection.Close();
        // Both flags are reset so a later Load reopens the connection and starts a new worker.
        closing = false;
        loaded = false;
    }

    /// <summary>
    /// In SQLite, SAVEPOINT outside a transaction begins one, and the matching RELEASE in
    /// CommitTransaction commits it. Both are queued, so they take effect in queue order with the
    /// commands issued between them.
    /// </summary>
    public static void StartTransaction()
    {
        SqliteCommand transaction = connection.CreateCommand();
        transaction.CommandText = string.Format("SAVEPOINT \"{0}\";", SAVEPOINT_NAME);
        RunCommand(transaction);
    }

    public static void CommitTransaction()
    {
        SqliteCommand transaction = connection.CreateCommand();
        transaction.CommandText = string.Format("RELEASE SAVEPOINT \"{0}\";", SAVEPOINT_NAME);
        RunCommand(transaction);
    }

    /// <summary>
    /// Abort the transaction by rolling back to transaction start, and then releasing the transaction instead of committing
    /// </summary>
    public static void AbortTransaction()
    {
        // ROLLBACK TO undoes changes made since the savepoint but leaves the savepoint open, which
        // is why the RELEASE that follows is still needed.
        SqliteCommand abortCommand = connection.CreateCommand();
        abortCommand.CommandText = string.Format("ROLLBACK TO SAVEPOINT \"{0}\";", SAVEPOINT_NAME);
        RunCommand(abortCommand);
        CommitTransaction(); // actually an RELEASE command, which will end transaction
    }

    /// <summary>
    /// Looks up T's table name and delegates. identifierOps may be null, in which case
    /// CreateAndCondition uses '=' for every identifier.
    /// </summary>
    public static SqliteDataReader ReadRandomRecordSet<T>(int recordLimit, string[] identifierNames, string[] identifierOps, object[] identifiers)
    {
        string tableName = GetTableName(typeof(T));
        return ReadRandomRecordSet(tableName, recordLimit, identifierNames, identifierOps, identifiers);
    }

    public static SqliteDataReader ReadRandomRecordSetGroup<T>(int recordLimit, string groupColumn, string[] identifierNames, string[] identifierOps, object[] identifiers)
    {
        string tableName = GetTableName(typeof(T));
        return ReadRandomRecordSetGroup(tableName, recordLimit, groupColumn, identifierNames, identifierOps, identifiers);
    }

    //deprocated
    public static SqliteDataReader ReadRecord<T>(string identifierName, object identifier, string identifierOp = ("="))
    {
        string tableName = GetTableName(typeof(T));
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0} WHERE {1} {2} @identifier;", tableName, identifierName, identifierOp);
        command.Parameters.AddWithValue("@identifier", identifier);
        return RunReadCommand(command);
    }

    /// <summary>
    /// Create a sqlite datareader query for a list of valid identifiers.
    /// Max number of identifiers is controlled by SQLITE_MAX_VARIABLE_NUMBER, default is 999
    /// </summary>
    public static SqliteDataReader ReadRecordSet<T>(string identifierName, object[] identifiers)
    {
        string tableName = GetTableName(typeof(T));
        // CreateRange yields one placeholder per identifier, e.g. 3 identifiers give '(@0, @1,
        // @2)', and the loop binds identifiers[i] to @i to match.
        string where = CreateRange(identifiers.Length);
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0} WHERE {1} IN {2};", tableName, identifierName, where);
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        return RunReadCommand(command);
    }

    //deprocated
    public static SqliteDataReader ReadRecordNot<T>(string identifierName, object identifier)
    {
        string tableName = GetTableName(typeof(T));
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0} WHERE {1} != @identifier;", tableName, identifierName);
        command.Parameters.AddWithValue("@identifier", identifier);
        return RunReadCommand(command);
    }

    public static SqliteDataReader ReadRecord<T>(string[] identifierNames, object[] identifiers)
    {
        string tableName = GetTableName(typeof(T));
        // No operators are passed, so every condition uses '='. E.g. names {a, b} with identifiers
        // {1, 2} give 'a = @0 AND b = @1'. identifierNames needs at least as many entries as
        // identifiers.
        string where = CreateAndCondition(identifierNames, identifiers);
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0} WHERE {1};", tableName, where);
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        return RunReadCommand(command);
    }

    public static bool Exists<T>(string identifierName, object identifier)
    {
        string tableName = GetTableName(typeof(T));
        return Exists(tableName, identifierName, identifier);
    }

    /// <summary>
    /// The using block disposes the reader, which closes it. That releases the worker, which spins
    /// in ProcessQueue until the reader closes, so it can move on to the next queued command.
    /// </summary>
    public static List<T> All<T>()
    {
        List<T> records = new List<T>();
        using (var reader = ReadTable<T>())
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }
        return records;
    }

    /// <summary>
    /// numNeeded is written into the LIMIT clause as text; rows come back in SQLite's scan order,
    /// each mapped through ReadRow.
    /// </summary>
    public static List<T> Limit<T>(int numNeeded)
    {
        List<T> records = new List<T>();
        using (var reader = ReadTableWithLimit<T>(numNeeded))
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }
        return records;
    }

    /// <summary>
    /// Returns an open reader over every row. The caller owns it and must close it before issuing
    /// any other command.
    /// </summary>
    public static SqliteDataReader ReadTable<T>()
    {
        var tableName = GetTableName(typeof(T));
        var reader = ReadTable(tableName);
        return reader;
    }

    public static SqliteDataReader ReadTableWithLimit<T>(int numNeeded)
    {
        var tableName = GetTableName(typeof(T));
        var reader = ReadTableWithLimit(tableName, numNeeded);
        return reader;
    }

    /// <summary>
    /// Deletes rows whose identifierName equals identifier. The command is only queued, so the
    /// deletion happens after this method returns.
    /// </summary>
    public static void Delete<T>(string identifierName, object identifier)
    {
        var tableName = GetTableName(typeof(T));
        DeleteRecord(tableName, identifierName, identifier);
    }

    /// <summary>
    /// Conditions are combined with AND, and each uses '='.
    /// </summary>
    public static void Delete<T>(string[] identifierNames, object[] identifiers)
    {
        var tableName = GetTableName(typeof(T));
        DeleteRecord(tableName, identifierNames, identifiers);
    }

    /// <summary>
    /// Runs DELETE FROM without WHERE, which removes every row but keeps the table.
    /// </summary>
    public static void DeleteAll<T>()
    {
        var tableName = GetTableName(typeof(T));
        TruncateTable(tableName);
    }


    /// <summary>
    /// Closes first when loaded, so the worker drains its queue and the connection releases the
    /// file. Then it removes the file at DBPath, returning false when no file existed.
    /// </summary>
    public static bool Delete()
    {
        if (loaded)
        {
            Close();
        }
        if (File.Exists(DBPath))
        {
            File.Delete(DBPath);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds T with its parameterless constructor. It then fills every property and field, public
    /// or not, instance or static, that carries SQLiteColumnNameAttribute, taking the value from
    /// the column of that name in the current row. Properties are filled before fields; members
    /// without the attribute keep what the constructor set.
    /// </summary>
    public static T ReadRow<T>(SqliteDataReader reader)
    {
        BindingFlags propertyFieldFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        Type type = typeof(T);
        object target = Activator.CreateInstance(type);

        foreach (PropertyInfo property in type.GetProperties(propertyFieldFlags))
        {
            object[] customAttributes = property.GetCustomAttributes(typeof(SQLiteColumnNameAttribute), true);
            if (customAttributes.Length == 0)
            {
                continue;
            }
            var columnNameAttribute = (SQLiteColumnNameAttribute)customAttributes[0];
            // Columns are found by name, so the query's column order does not matter.
            var ordinal = reader.GetOrdinal(columnNameAttribute.ColumnName);
            property.SetValue(target, GetValueFromReaderForType(property.PropertyType, reader, ordinal), null);
        }

        foreach (FieldInfo field in type.GetAllFields(propertyFieldFlags))
        {
            object[] customAttributes = field.GetCustomAttributes(typeof(SQLiteColumnNameAttribute), true);
            if (customAttributes.Length == 0)
            {
                continue;
            }
            var columnNameAttribute = (SQLiteColumnNameAttribute)customAttributes[0];
            var ordinal = reader.GetOrdinal(columnNameAttribute.ColumnName);
            field.SetValue(target, GetValueFromReaderForType(field.FieldType, reader, ordinal));
        }

        return (T)target;
    }

    // deprocated
    public static List<T> Where<T>(string identifierName, object identifier, string identifierOp = ("="))
    {
        List<T> records = new List<T>();
        using (var reader = ReadRecord<T>(identifierName, identifier, identifierOp))
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }
        return records;
    }

    /// <summary>
    /// Max number of identifiers is controlled by SQLITE_MAX_VARIABLE_NUMBER, default is 999
    /// </summary>
    public static List<T> WhereIn<T>(string identifierName, object[] identifiers)
    {
        List<T> records = new List<T>();
        // The check uses >=, so at most 998 identifiers pass; 999 or more throw before any command
        // is built.
        if (identifiers.Length >= SQLITE_MAX_VARIABLE_NUMBER)
            throw new Exception("Database.WhereIn: Number of parameters exceeds SQLITE_MAX_VARIABLE_NUMBER.");
        using (var reader = ReadRecordSet<T>(identifierName, identifiers))
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }
        return records;
    }

    // deprocated
    public static List<T> WhereNot<T>(string identifierName, object identifier)
    {
        List<T> records = new List<T>();
        using (var reader = ReadRecordNot<T>(identifierName, identifier))
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }
        return records;
    }

    /// <summary>
    /// Runs SELECT COUNT(*) through the blocking read path and returns the single integer.
    /// </summary>
    public static int Count<T>()
    {
        string tableName = GetTableName(typeof(T));
        return RowCount(tableName);
    }

    /// <summary>
    /// SQLite's COUNT(DISTINCT column) does not count NULL values.
    /// </summary>
    public static int CountDistinct<T>(String distinctColumn)
    {
        string tableName = GetTableName(typeof(T));
        return RowCountDistinct(tableName, distinctColumn);
    }

    // deperecated
    public static int CountWhere<T>(string identifierName, object identifier, string identifierOp = null)
    {
        string tableName = GetTableName(typeof(T));
        return RowCountWhereIdentifierEquals(tableName, identifierName, identifier, identifierOp);
    }

    // deperecated
    public static int CountWhereDistinct<T>(string distinctColumn, string identifierName, object identifier, string identifierOp = null)
    {
        string tableName = GetTableName(typeof(T));
        return RowCountWhereIdentifierEqualsDistinct(tableName, identifierName, identifier, distinctColumn, identifierOp);
    }

    /// <summary>
    /// Array form: conditions are joined by AND, and a null identifierOps means '=' for each.
    /// </summary>
    public static int CountWhere<T>(string[] identifierNames, object[] identifiers, string[] identifierOps = null)
    {
        string tableName = GetTableName(typeof(T));
        return RowCountWhereIdentifierEquals(tableName, identifierNames, identifiers, identifierOps);
    }

    public static int CountWhereDistinct<T>(string distinctColumn, string[] identifierNames, object[] identifiers, string[] identifierOps = null)
    {
        string tableName = GetTableName(typeof(T));
        return RowCountWhereIdentifierEqualsDistinct(tableName, identifierNames, identifiers, distinctColumn, identifierOps);
    }

    /// <summary>
    /// Collects column names and values from attributed properties, then fields, keeping the two
    /// lists aligned by index, and queues an INSERT OR REPLACE. The column-preserving variant runs
    /// only when both primaryKeyName and preservedColumns are given; with just one of them, the
    /// plain insert runs.
    /// </summary>
    public static void Save<T>(T record, string primaryKeyName = null, HashSet<string> preservedColumns = null)
    {
        Type type = typeof(T);
        string tableName = GetTableName(type);

        BindingFlags propertyFieldFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        List<string> names = new List<string>();
        List<object> values = new List<object>();
        foreach (PropertyInfo property in type.GetProperties(propertyFieldFlags))
        {
            object[] customAttributes = property.GetCustomAttributes(typeof(SQLiteColumnNameAttribute), true);
            if (customAttributes.Length == 0)
            {
                continue;
            }
            var columnNameAttribute = (SQLiteColumnNameAttribute)customAttributes[0];
            names.Add(columnNameAttribute.ColumnName);
            values.Add(property.GetValue(record, null));
        }


        foreach (FieldInfo field in type.GetAllFields(propertyFieldFlags))
        {
            var customAttributes = field.GetCustomAttributes(typeof(SQLiteColumnNameAttribute), true);
            if (customAttributes.Length == 0)
            {
                continue;
            }
            var columnNameAttribute = (SQLiteColumnNameAttribute)customAttributes[0];
            names.Add(columnNameAttribute.ColumnName);
            values.Add(field.GetValue(record));
        }

        if (primaryKeyName != null && preservedColumns != null)
            CreateRecordPreserveColumnValues(tableName, names.ToArray(), values.ToArray(), primaryKeyName, preservedColumns);
        else
            CreateRecord(tableName, names.ToArray(), values.ToArray());
    }

    /// <summary>
    /// Wraps all inserts in one savepoint so they commit together. Everything is only queued, so
    /// SaveAll returns before any of it runs. An empty list still queues the SAVEPOINT and RELEASE
    /// pair.
    /// </summary>
    public static void SaveAll<T>(List<T> records, string primaryKeyName = null, HashSet<string> preservedColumns = null)
    {
        StartTransaction();
        foreach (var record in records)
        {
            Save(record, primaryKeyName, preservedColumns);
        }
        CommitTransaction();
    }

    public static void UpdateAll<T>(string identifierName, object[] identifiers, string valueName, object value)
    {
        string tableName = GetTableName(typeof(T));
        string where = CreateRange(identifiers.Length);
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("UPDATE {0} SET {1} = @value WHERE {2} IN {3};", tableName, valueName, identifierName, where);
        command.Parameters.AddWithValue("@value", value);
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        RunCommand(command);
    }

    /// <summary>
    /// With no WHERE clause, every row of T's table receives the new value.
    /// </summary>
    public static void UpdateAll<T>(string valueName, object value)
    {
        string tableName = GetTableName(typeof(T));
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = string.Format("UPDATE {0} SET {1} = @value;", tableName, valueName);
        command.Parameters.AddWithValue("@value", value);
        RunCommand(command);
    }

    public static void NonQuery(string query, params object[] paramList)
    {
        var command = connection.CreateCommand();
        command.CommandText = query;
        for (int i = 0; i < paramList.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, paramList[i]);
        }
        RunCommand(command);
    }

    /// <summary>
    /// Uses the same parameter naming as NonQuery. The result must include every column named on
    /// T's attributed members, because ReadRow looks each one up by name.
    /// </summary>
    public static List<T> Query<T>(string query, params object[] paramList)
    {
        var records = new List<T>();
        var command = connection.CreateCommand();
        command.CommandText = query;
        for (int i = 0; i < paramList.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, paramList[i]);
        }
        using (var reader = RunReadCommand(command))
        {
            while (reader.Read())
            {
                T record = ReadRow<T>(reader);
                records.Add(record);
            }
        }

        return records;
    }

    /// <summary>
    /// Reads only the first column of the first row as an int, so the query should return a single
    /// count such as COUNT(*).
    /// </summary>
    public static int CountQuery(string query, params object[] paramList)
    {
        var command = connection.CreateCommand();
        command.CommandText = query;
        for (int i = 0; i < paramList.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, paramList[i]);
        }
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    /// <summary>
    /// inherit is true, so a subclass picks up its base class's table attribute; a type without one
    /// throws.
    /// </summary>
    public static string GetTableName(Type type)
    {
        object[] customAttributes = type.GetCustomAttributes(typeof(SQLiteTableNameAttribute), true);
        if (customAttributes.Length == 0)
        {
            throw new Exception("The model class must have an SQLiteTableName attribute.");
        }
        SQLiteTableNameAttribute tableNameAttribute = (SQLiteTableNameAttribute)customAttributes[0];
        return tableNameAttribute.TableName;
    }

    /// <summary>
    /// Busy-waits, retaking the queue lock on each pass, until the worker has dequeued every queued
    /// command; it never waits on an event.
    /// </summary>
    public static void FlushQueue()
    {
        while (true)
        {
            lock (commandQueue)
            {
                if (commandQueue.Count == 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// journal_mode TRUNCATE makes SQLite truncate the rollback journal to zero length on commit
    /// instead of deleting it. temp_store MEMORY keeps temporary tables and indices in memory.
    /// </summary>
    private static void ExecutePragmas()
    {
        var command = connection.CreateCommand();
        command.CommandText = "PRAGMA journal_mode = TRUNCATE;";
        command.ExecuteNonQuery();

        command.CommandText = "PRAGMA temp_store = MEMORY;";
        command.ExecuteNonQuery();

        command.Dispose();
    }

    /// <summary>
    /// Shared by callers and the worker; every enqueue and dequeue locks on the queue itself.
    /// </summary>
    private static Queue<SqliteCommand> commandQueue = new Queue<SqliteCommand>();
    /// <summary>
    /// Signalled after each enqueue and by Close. As an AutoResetEvent it stays set until the
    /// worker's next WaitOne, so a signal sent while the worker is busy is not lost.
    /// </summary>
    private static AutoResetEvent commandPresent = new AutoResetEvent(false);
    /// <summary>
    /// Set by the worker once the reader for a read request is open; RunReadCommand waits on it.
    /// </summary>
    private static AutoResetEvent readReady = new AutoResetEvent(false);

    /// <summary>
    /// Worker loop: it waits on commandPresent while the queue is empty and returns only when the
    /// queue is empty and closing is set.
    /// </summary>
    private static void ProcessQueue()
    {
        while (true)
        {
            if (commandQueue.Count == 0)
            {
                if (closing)
                {
                    return;
                }
                commandPresent.WaitOne();
            }
            else
            {
                lock (commandQueue)
                {
                    currentCommand = commandQueue.Dequeue();
                }
                currentCommand.Prepare();
                // A pending read is served only by the command that empties the queue, so writes
                // queued before it run first as non-queries. E.g. with queue [INSERT, SELECT] and
                // readRequested set, the INSERT runs through ExecuteNonQuery with one item left,
                // then the SELECT runs through ExecuteReader.
                if (readRequested && commandQueue.Count == 0) // only read when this is the last read in the queue
                {
                    readRequested = false;
                    // The reader goes into the shared static field that RunReadCommand hands to
                    // the waiting caller.
                    reader = currentCommand.ExecuteReader();
                    readReady.Set();
                    // The worker polls every millisecond until the caller closes the reader, so no
                    // queued command executes while a reader is open.
                    while (!reader.IsClosed)
                    {
                        Thread.Sleep(1);
                    }
                }
                else
                {
                    currentCommand.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Throws through CheckReader when the previous reader is still open. It then enqueues the
    /// command and sets readRequested under one lock, so the worker sees both together. The caller
    /// blocks until readReady is set, then receives the shared reader, which it must close.
    /// </summary>
    private static SqliteDataReader RunReadCommand(SqliteCommand command)
    {
        if (CheckReader())
        {
            return null;
        }

        lock (commandQueue)
        {
            commandQueue.Enqueue(command);
            readRequested = true;
        }
        commandPresent.Set();
        readReady.WaitOne();
        return reader;
    }

    /// <summary>
    /// Queues the command and returns at once; execution, and any exception it raises, happen later
    /// on the worker thread.
    /// </summary>
    private static void RunCommand(SqliteCommand command)
    {
        lock (commandQueue)
        {
            commandQueue.Enqueue(command);
        }
        commandPresent.Set();
    }

    /// <summary>
    /// Creates an empty SQLite file only when none exists at DBPath, then passes the new path to
    /// FileSystem.SetNoBackupFlag; an existing file is left untouched.
    /// </summary>
    private static void CreateDb()
    {
        if (!File.Exists(DBPath))
        {
            SqliteConnection.CreateFile(DBPath);
            FileSystem.SetNoBackupFlag(DBPath);
        }
    }

    /// <summary>
    /// Throws with the text of the command whose reader is still open, because the worker can run
    /// nothing else until that reader closes; otherwise returns false.
    /// </summary>
    private static bool CheckReader()
    {
        if (reader != null && !reader.IsClosed)
        {
            string message = "Reader was not closed for query: '" + currentCommand.CommandText
                + "'. You must close the reader before you can issue any more queries";
            throw new Exception(message);
        }
        return false;
    }

    private static string CreateRange(int rangeElements)
    {
        string[] parameters = new string[rangeElements];
        for (int i = 0; i < rangeElements; i++)
        {
            parameters[i] = "@" + i;
        }
        return "(" + String.Join(", ", parameters) + ")";
    }

    /// <summary>
    /// Maps a member type to a typed reader getter. Types are compared exactly, so nullable or enum
    /// types match none of the branches and get null, as does any type other than int, string,
    /// bool, long and float.
    /// </summary>
    private static object GetValueFromReaderForType(Type type, SqliteDataReader rdr, int ordinal)
    {
        if (type == typeof(int))
        {
            return rdr.GetInt32(ordinal);
        }
        if (type == typeof(string))
        {
            return rdr.GetString(ordinal);
        }
        if (type == typeof(bool))
        {
            return rdr.GetBoolean(ordinal);
        }
        if (type == typeof(long))
        {
            return rdr.GetInt64(ordinal);
        }
        if (type == typeof(float))
        {
            return rdr.GetFloat(ordinal);
        }

        return null;
    }

    /// <summary>
    /// Create a logical condition statement using AND operation
    /// 
    /// Set identifierOps == null to default to =
    /// </summary>
    private static string CreateAndCondition(string[] identifierNames, object[] identifiers, string[] identifierOps = null)
    {
        // The loop length comes from identifiers, so identifierNames, and identifierOps when not
        // null, need at least that many entries. E.g. names {level, score} with ops {'>=', '<'}
        // give 'level >= @0 AND score < @1'.
        string[] conditions = new string[identifiers.Length];
        for (int i = 0; i < identifiers.Length; i++)
        {
            string identifierOp = identifierOps == null ? "=" : identifierOps[i];
            conditions[i] = identifierNames[i] + string.Format(" {0} ", identifierOp) + "@" + i;
        }
        return string.Join(" AND ", conditions);
    }

    /// <summary>
    /// ORDER BY RANDOM() shuffles the matching rows and LIMIT keeps recordLimit of them. With no
    /// identifiers, the WHERE clause is left out entirely.
    /// </summary>
    private static SqliteDataReader ReadRandomRecordSet(string table, int recordLimit, string[] identifierNames, string[] identifierOps, object[] identifiers)
    {
        var command = connection.CreateCommand();
        if (identifiers.Length > 0)
        {
            var conditions = CreateAndCondition(identifierNames, identifiers, identifierOps);
            command.CommandText = string.Format("SELECT * FROM {0} WHERE {1} ORDER BY RANDOM() LIMIT {2};", table, conditions, recordLimit);

            for (int i = 0; i < identifiers.Length; i++)
            {
                command.Parameters.AddWithValue("@" + i, identifiers[i]);
            }
        }
        else
        {
            command.CommandText = string.Format("SELECT * FROM {0} ORDER BY RANDOM() LIMIT {1};", table, recordLimit);
        }
        
        return RunReadCommand(command);
    }

    /// <summary>
    /// GROUP BY collapses each groupColumn value to one row before ORDER BY RANDOM(), so the
    /// shuffle and the limit apply to groups rather than to raw rows.
    /// </summary>
    private static SqliteDataReader ReadRandomRecordSetGroup(string table, int recordLimit, string groupColumn, string[] identifierNames, string[] identifierOps, object[] identifiers)
    {
        var command = connection.CreateCommand();
        if (identifiers.Length > 0)
        {
            var conditions = CreateAndCondition(identifierNames, identifiers, identifierOps);
            command.CommandText = string.Format("SELECT * FROM {0} WHERE {1} GROUP BY {2} ORDER BY RANDOM() LIMIT {3};", table, conditions, groupColumn, recordLimit);

            for (int i = 0; i < identifiers.Length; i++)
            {
                command.Parameters.AddWithValue("@" + i, identifiers[i]);
            }
        }
        else
        {
            command.CommandText = string.Format("SELECT * FROM {0} GROUP BY {1} ORDER BY RANDOM() LIMIT {2};", table, groupColumn, recordLimit);
        }
        return RunReadCommand(command);
    }

    private static SqliteDataReader ReadTable(string table)
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0};", table);
        return RunReadCommand(command);
    }

    private static SqliteDataReader ReadTableWithLimit(string table, int numNeeded)
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT * FROM {0} LIMIT {1};", table, numNeeded);
        return RunReadCommand(command);
    }

    private static int RowCount(string table)
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(*) FROM {0};", table);
        // Disposing the reader before returning lets the worker go on to the next queued command.
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    private static int RowCountDistinct(string table, string distinctColumn)
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(DISTINCT {0}) FROM {1};", distinctColumn, table);
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    /// <summary>
    /// identifierOp ?? "=" makes a null operator mean equality; Exists calls this overload with
    /// that default.
    /// </summary>
    private static int RowCountWhereIdentifierEquals(string table, string identifierName, object identifier, string identifierOp = (null))
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(*) FROM {0} WHERE {1} {2} @identifier;", table, identifierName, identifierOp ?? "=");
        command.Parameters.AddWithValue("@identifier", identifier);
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    private static int RowCountWhereIdentifierEqualsDistinct(string table, string identifierName, object identifier, String distinctColumn, string identifierOp = (null))
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(DISTINCT {0}) FROM {1} WHERE {2} {3} @identifier;", distinctColumn, table, identifierName, identifierOp ?? "=");
        command.Parameters.AddWithValue("@identifier", identifier);
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    private static int RowCountWhereIdentifierEquals(string table, string[] identifierNames, object[] identifiers, string[] identifierOps = null)
    {
        string conditions = CreateAndCondition(identifierNames, identifiers, identifierOps);
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(*) FROM {0} WHERE {1};", table, conditions);
        // Parameters @0..@n-1 line up with the placeholders CreateAndCondition wrote.
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    private static int RowCountWhereIdentifierEqualsDistinct(string table, string[] identifierNames, object[] identifiers, string distinctColumn, string[] identifierOps = null)
    {
        string conditions = CreateAndCondition(identifierNames, identifiers, identifierOps);
        var command = connection.CreateCommand();
        command.CommandText = string.Format("SELECT COUNT(DISTINCT {0}) FROM {1} WHERE {2};", distinctColumn, table, conditions);
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        using (var reader = RunReadCommand(command))
        {
            reader.Read();
            return reader.GetInt32(0);
        }
    }

    private static void TruncateTable(string table)
    {
        var command = connection.CreateCommand();
        command.CommandText = string.Format("DELETE FROM {0};", table);
        RunCommand(command);
    }

    private static void DeleteRecord(string table, string identifierName, object identifier)
    {
        var command = connection.CreateCommand();
        // This overload compares only with '=', and like every write it is queued rather than run
        // here.
        command.CommandText = string.Format("DELETE FROM {0} WHERE {1} = @identifier;", table, identifierName);
        command.Parameters.AddWithValue("@identifier", identifier);
        RunCommand(command);
    }

    private static void DeleteRecord(string table, string[] identifierNames, object[] identifiers)
    {
        string conditions = CreateAndCondition(identifierNames, identifiers);
        var command = connection.CreateCommand();
        command.CommandText = string.Format("DELETE FROM {0} WHERE {1};", table, conditions);
        for (int i = 0; i < identifiers.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, identifiers[i]);
        }
        RunCommand(command);
    }

    private static void CreateRecord(string table, string[] names, object[] values)
    {
        var parameters = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            parameters[i] = "@" + i;
        }
        var command = connection.CreateCommand();
        command.CommandText = string.Format("INSERT OR REPLACE INTO {0} ({1}) VALUES ({2});", table, String.Join(", ", names), String.Join(", ", parameters));
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@" + i, values[i]);
        }
        RunCommand(command);
    }

    /// <summary>
    /// Use this method to preserve one value for each row in the database, using the val already in the database or setting it to the passed-in value
    /// if no row exists in db yet
    /// </summary>
    private static void CreateRecordPreserveColumnValues(string table, string[] names, object[] values, string primaryKeyName, HashSet<string> preservedColumns)
    {
        // each preserved column will add 2 params, so our query will have a total of value.Length + preservedColumns.COunt params
        int totalNumParams = values.Length + preservedColumns.Count;

        var parameters = new string[values.Length];
        int j = 0;

        // preserve values are linked to a single id in the database
        // we need to identify this id in the passed in table data in order to insert the correct preserved value
        object primaryKeyVal = null;
        // The key value is taken from values at the index where names equals primaryKeyName. A
        // missing name and a null key value both lead to the exception below.
        for (int k = 0; k < names.Length; k++)
        {
            string name = names[k];
            if(primaryKeyName == name )
            {
                primaryKeyVal = values[k];
                break;
            }
        }
        if(primaryKeyVal == null)
        {
            throw new Exception("CreateRecordPreserve: Failed to find specified primaryKey value.");
        }

        var command = connection.CreateCommand();
        // i counts SQL parameters while j walks names and values. The loop relies on each
        // preserved column appearing in names, so that i ends at values.Length +
        // preservedColumns.Count. E.g. names {id, name, coins}, values {5, 'a', 10}, preserved
        // {coins}: @0=5 and @1='a', then @2=5 and @3=10, so coins becomes COALESCE((SELECT coins
        // FROM t WHERE id = @2), @3).
        for (int i = 0; i < totalNumParams; i++)
        {
            string name = names[j];
            object value = values[j];
            string paramIdName = "@" + i;

            if (preservedColumns.Contains(name))
            {
                // column value should be preserved                
                command.Parameters.AddWithValue(paramIdName, primaryKeyVal); // param is primary-key id
                command.Parameters.AddWithValue("@" + (i + 1), value); // param is value to be stored in the column if no row exists

                // The subquery reads the stored value before REPLACE removes the old row. COALESCE
                // falls back to the new value when no row exists or the stored value is NULL.
                parameters[j] = string.Format("COALESCE((SELECT {0} FROM {1} WHERE {2} = {3}), {4})", name, table, primaryKeyName, paramIdName, "@" + (i + 1));
                ++i; //increment twice because two params are being added
            }
            else
            {
                parameters[j] = paramIdName;
                command.Parameters.AddWithValue(paramIdName, value);
            }
            ++j;
        }

        command.CommandText = string.Format("INSERT OR REPLACE INTO {0} ({1}) VALUES ({2});", table, String.Join(", ", names), String.Join(", ", parameters));
        RunCommand(command);
    }

    /// <summary>
    /// True when at least one row has identifierName equal to identifier, found by a blocking
    /// COUNT(*) read.
    /// </summary>
    private static bool Exists(string table, string identifierName, object identifier)
    {
        return RowCountWhereIdentifierEquals(table, identifierName, identifier) != 0;
    }

    /// <summary>
    /// A single connection for the whole program: caller threads create commands on it, but only
    /// the worker executes them, apart from Load's setup before the worker starts.
    /// </summary>
    private static SqliteConnection connection;
    private static bool loaded = false;
    /// <summary>
    /// Tells the worker to return once the queue is empty; it is set only during Close.
    /// </summary>
    private static bool closing;
    private const int SQLITE_MAX_VARIABLE_NUMBER = 999;
    /// <summary>
    /// One fixed name shared by StartTransaction, CommitTransaction and AbortTransaction, so all
    /// three address the same savepoint.
    /// </summary>
    private const string SAVEPOINT_NAME = "SAVEPOINT_NAME";

    private const string USER_DATA_TABLE = "player_data";

    private static Thread worker;
    /// <summary>
    /// Set by RunReadCommand under the queue lock and cleared by the worker when it opens the
    /// reader.
    /// </summary>
    private static bool readRequested;
    /// <summary>
    /// The one reader that may be open at a time; CheckReader inspects it before every read.
    /// </summary>
    private static SqliteDataReader reader;
    /// <summary>
    /// The last command the worker dequeued; CheckReader puts its text in the error message.
    /// </summary>
    private static SqliteCommand currentCommand;
    private static ThreadStart bed;
    private static string dbPath;
}
