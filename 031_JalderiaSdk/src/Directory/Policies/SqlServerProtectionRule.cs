/*
 * Holds which SQL Server instance and which databases to protect, built either from defaults or
 * from caller values that are checked before they reach the wrapped rule.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Wraps a JalderiaSqlServerProtectionRule and keeps the instance name non-empty and the
    /// database list non-null.
    /// </summary>
    public sealed class SqlServerProtectionRule
    {
        private JalderiaSqlServerProtectionRule rule;

        public SqlServerProtectionRule()
        {
            // Defaults to the local machine's name as the instance and an empty database list, so
            // a rule built this way already passes the same checks the other constructor and the
            // setters apply.
            rule = new JalderiaSqlServerProtectionRule {databases = new string[0], sqlServerInstanceName = Environment.MachineName};
        }

        public SqlServerProtectionRule(string sqlServerInstanceName, string[] databases)
        {
            rule = new JalderiaSqlServerProtectionRule();

            // The wrapped rule is created first, but if either check throws, the constructor fails
            // and no instance reaches the caller.
            if (String.IsNullOrEmpty(sqlServerInstanceName))
                throw new ArgumentNullException("sqlServerInstanceName is null or empty");

            if(databases == null)
                throw new ArgumentNullException("databases is null");

            rule.databases = databases;
            rule.sqlServerInstanceName = sqlServerInstanceName;
        }

        public String SqlServerInstanceName
        {
            get { return rule.sqlServerInstanceName; }
            set
            {
                // Both null and "" throw here, so the previously stored name stays in place.
                if (String.IsNullOrEmpty(value)) 
                    throw new ArgumentNullException("SqlServerInstanceName is empty or null"); 

                rule.sqlServerInstanceName = value;
            }
        }

        public String[] Databases
        {
            get { return rule.databases; }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException("Databases is null"); 

                rule.databases = value;
            }
        }
    }
}
