// Stand-in for Mono.Data.Sqlite's SqliteTransaction (Mono's ADO.NET SQLite provider, not served): hands on
// to Microsoft.Data.Sqlite's transaction.
namespace Mono.Data.Sqlite
{
	public class SqliteTransaction
	{
		readonly SqliteConnection connection;
		internal readonly Microsoft.Data.Sqlite.SqliteTransaction Inner;

		internal SqliteTransaction(SqliteConnection connection, Microsoft.Data.Sqlite.SqliteTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		public void Commit()
		{
			Inner.Commit();
			if (connection.CurrentTransaction == this)
			{
				connection.CurrentTransaction = null;
			}
		}
	}
}
