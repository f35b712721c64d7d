/*
 * Carries the source instance and database of a SQL Server restore, plus optional new server name,
 * new database name, new location and WITH MOVE values, all held in one
 * JalderiaSqlServerRestoreRule.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Wraps a JalderiaSqlServerRestoreRule; only SqlServerInstanceName is checked, and only
    /// through its setter.
    /// </summary>
    public sealed class SqlServerRestoreRule
    {
        private JalderiaSqlServerRestoreRule rule;

        public SqlServerRestoreRule()
        {
            // No field is set here, so every getter returns the wrapped type's default until a
            // value is assigned.
            rule = new JalderiaSqlServerRestoreRule(); 
        }

        public SqlServerRestoreRule(String sqlServerInstanceName, String dataBaseName, String newSqlServerName, String newDbName, String newLocation, String[] withMove)
        {
            // Every value is stored as given; for example, a null instance name passed here is
            // accepted, although assigning null through SqlServerInstanceName afterwards would
            // throw.
            rule = new JalderiaSqlServerRestoreRule {SqlServerInstanceName = sqlServerInstanceName, DbName = dataBaseName, NewSqlServerName = newSqlServerName, NewDbName = newDbName, NewLocation = newLocation, With_Move = withMove};
        }

        public string SqlServerInstanceName
        {
            get { return rule.SqlServerInstanceName; }
            // An empty or null value throws before the assignment, leaving the stored name
            // unchanged.
            set { if (String.IsNullOrEmpty(value)) throw new ArgumentNullException("SqlServerInstanceName is empty or null"); rule.SqlServerInstanceName = value; }
        }

        public string DbName
        {
            get { return rule.DbName; }
            set { rule.DbName = value; }
        }

        public string NewSqlServerName
        {
            get { return rule.NewSqlServerName; }
            set { rule.NewSqlServerName = value; }
        }

        public string NewDbName
        {
            get { return rule.NewDbName; }
            set { rule.NewDbName = value; }
        }

        public string NewLocation
        {
            get { return rule.NewLocation; }         
            set { rule.NewLocation = value; }
        }

        public string[] WithMove
        {
            get { return rule.With_Move; }
            set { rule.With_Move = value; }
        }
    }
}
