/*
 * Stands in for a database connection without any database: opening, closing, disposing and
 * changing database do nothing, and commands and transactions come back as the null types in this
 * namespace.
 */
using System.Data;

namespace DorbeVex.Common.DB
{
    public class NullConnection : IDbConnection
    {
        private string m_ConnectionString;

        #region Implementation of IDbConnection
        public void Dispose()
        {

        }

        public IDbTransaction BeginTransaction()
        {
            return new NullTransaction(this);
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return new NullTransaction(this);
        }

        public void Close()
        {

        }

        public void ChangeDatabase(string databaseName)
        {

        }

        public IDbCommand CreateCommand()
        {
            return new NullCommand();
        }

        public void Open()
        {

        }

        public string ConnectionString
        {
            get { return m_ConnectionString; }
            set { m_ConnectionString = value; }
        }

        public int ConnectionTimeout
        {
            get { return -1; }
        }

        public string Database
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// State stays Closed even after Open, so Database.ExecuteQueryInternal, which opens any
        /// connection not reported as Open, calls the empty Open on every query.
        /// </summary>
        public ConnectionState State
        {
            get { return ConnectionState.Closed; }
        }
        #endregion
    }
}
