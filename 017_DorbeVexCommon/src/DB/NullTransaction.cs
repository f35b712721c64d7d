/*
 * Records what was asked of a transaction without doing any work: Commit and Rollback only set
 * flags that callers can read back, and Dispose does nothing.
 */
using System.Data;

namespace DorbeVex.Common.DB
{
    public class NullTransaction : IDbTransaction
    {
        private bool m_Commited;
        private bool m_Rolledback;
        private IDbConnection m_Connection;
        private IsolationLevel m_IsolationLevel;

        public NullTransaction(IDbConnection connection)
        {
            Connection = connection;
        }
        #region Implementation of IDbTransaction
        public void Dispose()
        {

        }

        /// <summary>
        /// Neither flag clears the other, so a transaction that is committed and then rolled back
        /// reports both as true.
        /// </summary>
        public void Commit()
        {
            Commited = true;
        }

        public bool Commited
        {
            get { return m_Commited; }
            private set { m_Commited = value; }
        }

        public void Rollback()
        {
            Rolledback = true;
        }

        public bool Rolledback
        {
            get { return m_Rolledback; }
            private set { m_Rolledback = value; }
        }

        public IDbConnection Connection
        {
            get { return m_Connection; }
            private set { m_Connection = value; }
        }

        /// <summary>
        /// No code here assigns the isolation level, and BeginTransaction(il) drops its argument,
        /// so it keeps the enum's default value.
        /// </summary>
        public IsolationLevel IsolationLevel
        {
            get { return m_IsolationLevel; }
            private set { m_IsolationLevel = value; }
        }
        #endregion
    }
}
