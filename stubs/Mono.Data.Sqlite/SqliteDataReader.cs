// Stand-in for Mono.Data.Sqlite's SqliteDataReader (Mono's ADO.NET SQLite provider, not served): hands on to
// Microsoft.Data.Sqlite's reader, which converts as leniently (INTEGER read as int/bool, REAL as float).
using System;

namespace Mono.Data.Sqlite
{
	public class SqliteDataReader : IDisposable
	{
		readonly Microsoft.Data.Sqlite.SqliteDataReader inner;

		internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader inner)
		{
			this.inner = inner;
		}

		public bool IsClosed
		{
			get { return inner.IsClosed; }
		}

		public bool Read()
		{
			return inner.Read();
		}

		public int GetOrdinal(string name)
		{
			return inner.GetOrdinal(name);
		}

		public int GetInt32(int i)
		{
			return inner.GetInt32(i);
		}

		public long GetInt64(int i)
		{
			return inner.GetInt64(i);
		}

		public float GetFloat(int i)
		{
			return inner.GetFloat(i);
		}

		public bool GetBoolean(int i)
		{
			return inner.GetBoolean(i);
		}

		public string GetString(int i)
		{
			return inner.GetString(i);
		}

		public void Close()
		{
			inner.Close();
		}

		public void Dispose()
		{
			inner.Dispose();
		}
	}
}
