/*
 * Adapts a Jet database file to IDatabaseAdapter: the constructor builds an OLE DB connection
 * string from the file path, NewConnection creates unopened connections from it, and Parameter
 * builds typed parameters that ParameterWithName reuses before adding a name.
 */
using System;
using System.Data;
using System.Data.OleDb;
using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Features.Upgrade.DB
{
	internal class JETDatabaseAdapter : IDatabaseAdapter
	{
		private readonly string connectionString;

		public JETDatabaseAdapter(string databasePath)
		{
			Guard.AgainstNullOrEmpty(databasePath, "databasePath");

			this.connectionString = string.Format(
				"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}"
				, databasePath);
		}

		public IDbConnection NewConnection()
		{
			IDbConnection conn = new OleDbConnection(this.connectionString);
			return conn;
		}

		public IDataParameter Parameter(object version)
		{
			OleDbParameter parm = new OleDbParameter
			{
				Value = version
			};

			// DateTime values are mapped to the OLE DB Date type and long values to BigInt; any
			// other value keeps the type OleDbParameter infers from Value.
			if (version is DateTime)
			{
				parm.OleDbType = OleDbType.Date;
			}

			if (version is long)
			{
				parm.DbType = DbType.Int64;
				parm.OleDbType = OleDbType.BigInt;
			}

			return parm;
		}

		public IDataParameter ParameterWithName(string parameterName, object version)
		{
			IDataParameter parm = Parameter(version);
			parm.ParameterName = parameterName;
			return parm;
		}

		public bool ColumnExists(string tableName, string columnName)
		{
			return false;
		}

		public bool TableExists(string tableName)
		{
			return false;
		}

		public IDisposable InBulk(IDbConnection conn)
		{
			var retVal = new Boink();
			return retVal;
		}

		public string RowIDQuery(string schemaName)
		{
			// @@IDENTITY gives the last identity value generated on the connection, and schemaName
			// is not used.
			const string retVal = "SELECT @@IDENTITY";
			return retVal;
		}

		private sealed class Boink : IDisposable
		{
			public Boink()
			{
			}

			public void Dispose()
			{
			}
		}
	}
}
