// Stand-in for Mono.Data.Sqlite's SqliteConnection (Mono's ADO.NET SQLite provider, not served): a thin
// wrapper that hands on to Microsoft.Data.Sqlite, accepting Mono's "Data Source=…;Version=3;" strings.
using System.Data.Common;
using System.IO;

namespace Mono.Data.Sqlite
{
	public class SqliteConnection
	{
		internal readonly Microsoft.Data.Sqlite.SqliteConnection Inner;
		internal SqliteTransaction CurrentTransaction;

		static SqliteConnection()
		{
			// load the bundled native e_sqlite3 (x64 and Arm64 runtimes come with SQLitePCLRaw.bundle_e_sqlite3)
			SQLitePCL.Batteries_V2.Init();
		}

		public SqliteConnection(string connectionString)
		{
			Inner = new Microsoft.Data.Sqlite.SqliteConnection(Translate(connectionString));
		}

		// Mono's keys that Microsoft.Data.Sqlite does not know (Version, New, UseUTF16Encoding…) are dropped;
		// Mono keeps no pool of open files, so neither does this (a deleted database file is really closed).
		static string Translate(string connectionString)
		{
			var mono = new DbConnectionStringBuilder { ConnectionString = connectionString };
			var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { Pooling = false };
			foreach (string key in mono.Keys)
			{
				if (builder.ContainsKey(key))
				{
					builder[key] = mono[key];
				}
			}
			return builder.ConnectionString;
		}

		/// <summary>Creates an empty database file (SQLite fills it on first use), as Mono does.</summary>
		public static void CreateFile(string databaseFileName)
		{
			File.Create(databaseFileName).Dispose();
		}

		public void Open()
		{
			Inner.Open();
		}

		public void Close()
		{
			Inner.Close();
			CurrentTransaction = null;
		}

		public SqliteCommand CreateCommand()
		{
			return new SqliteCommand(this);
		}

		public SqliteTransaction BeginTransaction()
		{
			CurrentTransaction = new SqliteTransaction(this, Inner.BeginTransaction());
			return CurrentTransaction;
		}
	}
}
