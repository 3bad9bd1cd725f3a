// Stand-in for Mono.Data.Sqlite's SqliteCommand and its parameter collection (Mono's ADO.NET SQLite provider,
// not served): hands on to Microsoft.Data.Sqlite. Like Mono's, a command runs inside the connection's open
// transaction whether or not it was given it, and a null parameter value binds NULL.
using System;

namespace Mono.Data.Sqlite
{
	public class SqliteCommand : IDisposable
	{
		readonly SqliteConnection connection;
		readonly Microsoft.Data.Sqlite.SqliteCommand inner;

		internal SqliteCommand(SqliteConnection connection)
		{
			this.connection = connection;
			inner = connection.Inner.CreateCommand();
			Parameters = new SqliteParameterCollection(inner.Parameters);
		}

		public string CommandText
		{
			get { return inner.CommandText; }
			set { inner.CommandText = value; }
		}

		public SqliteParameterCollection Parameters { get; private set; }

		public SqliteTransaction Transaction { get; set; }

		public void Prepare()
		{
			Join();
			inner.Prepare();
		}

		public int ExecuteNonQuery()
		{
			Join();
			return inner.ExecuteNonQuery();
		}

		public SqliteDataReader ExecuteReader()
		{
			Join();
			return new SqliteDataReader(inner.ExecuteReader());
		}

		public void Dispose()
		{
			inner.Dispose();
		}

		void Join()
		{
			SqliteTransaction open = connection.CurrentTransaction;
			inner.Transaction = open == null ? null : open.Inner;
		}
	}

	public class SqliteParameterCollection
	{
		readonly Microsoft.Data.Sqlite.SqliteParameterCollection inner;

		internal SqliteParameterCollection(Microsoft.Data.Sqlite.SqliteParameterCollection inner)
		{
			this.inner = inner;
		}

		public void AddWithValue(string parameterName, object value)
		{
			inner.AddWithValue(parameterName, value ?? DBNull.Value);
		}

		public void Clear()
		{
			inner.Clear();
		}
	}
}
