using System;
using System.Collections;
using System.Data;

namespace DorbeVex.Common.DB
{
    /// <summary>
    /// A command that does nothing, made by <see cref="NullConnection"/>: it changes no rows,
    /// reads no rows and returns no value.
    /// </summary>
    public class NullCommand : IDbCommand
    {
        private readonly NullParameterCollection m_Parameters = new NullParameterCollection();

        public void Dispose() { }

        public void Prepare() { }

        public void Cancel() { }

        public IDbDataParameter CreateParameter()
        {
            return new NullParameter();
        }

        public int ExecuteNonQuery()
        {
            return 0;
        }

        public IDataReader ExecuteReader()
        {
            return new DataTable().CreateDataReader();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return ExecuteReader();
        }

        public object ExecuteScalar()
        {
            return null;
        }

        public IDbConnection Connection { get; set; }
        public IDbTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; }
        public IDataParameterCollection Parameters { get { return m_Parameters; } }
        public UpdateRowSource UpdatedRowSource { get; set; }

        private class NullParameterCollection : ArrayList, IDataParameterCollection
        {
            public object this[string parameterName]
            {
                get { return this[IndexOf(parameterName)]; }
                set { this[IndexOf(parameterName)] = value; }
            }

            public bool Contains(string parameterName)
            {
                return IndexOf(parameterName) >= 0;
            }

            public int IndexOf(string parameterName)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (string.Equals(((IDataParameter)this[i]).ParameterName, parameterName, StringComparison.Ordinal))
                        return i;
                }
                return -1;
            }

            public void RemoveAt(string parameterName)
            {
                RemoveAt(IndexOf(parameterName));
            }
        }

        private class NullParameter : IDbDataParameter
        {
            public DbType DbType { get; set; }
            public ParameterDirection Direction { get; set; }
            public bool IsNullable { get { return true; } }
            public string ParameterName { get; set; }
            public string SourceColumn { get; set; }
            public DataRowVersion SourceVersion { get; set; }
            public object Value { get; set; }
            public byte Precision { get; set; }
            public byte Scale { get; set; }
            public int Size { get; set; }
        }
    }
}
