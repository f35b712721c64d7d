/*
 * Creates SMO connection and backup objects by loading the SQL Server management assemblies by
 * strong name at run time and instantiating their types through reflection. The static constructor
 * makes the first load attempt. Each factory method first calls CheckSmoLoaded, which repeats the
 * load when any of the five assembly fields is still null. It then activates the type from the
 * matching assembly and casts the result to the compile-time SMO type.
 */
using System;
using System.Reflection;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Operations.Logger;


namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    /// <summary>
    ///  It is creating MSSQL stuff with help of reflection
    ///  so we don't need to distribute MSSQL binaries with our client.
    /// </summary>
    public class ServerConnectionFactory
    {
        static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// All five are filled by TryLoadSmo2017; a null field means loading did not complete.
        /// </summary>
        private static Assembly _connectionInfo, _sfc, _smo, _smoextended, _sqlEnum;

        static ServerConnectionFactory()
        {
            TryLoadSmo2017();
        }

        /// <summary>
        /// Windows-authentication connection to serverName, built with the single-argument
        /// ServerConnection constructor.
        /// </summary>
        public static ServerConnection GetConnection(string serverName)
        {
            CheckSmoLoaded();
            return (ServerConnection)Activator.CreateInstance(
                _connectionInfo.GetType("Microsoft.SqlServer.Management.Common.ServerConnection"), serverName);
        }

        /// <summary>
        /// SQL-authentication connection; the arguments are passed by position to the constructor
        /// that takes server, login and password.
        /// </summary>
        public static ServerConnection GetConnection(string serverName, string login, string password)
        {
            CheckSmoLoaded();
            return (ServerConnection)Activator.CreateInstance(
                _connectionInfo.GetType("Microsoft.SqlServer.Management.Common.ServerConnection"),
                serverName,
                login,
                password);
        }

        /// <summary>
        /// The Backup type is taken from the SmoExtended assembly, not from the Smo assembly.
        /// </summary>
        public static Microsoft.SqlServer.Management.Smo.Backup GetSqlSmoBackup()
        {
            CheckSmoLoaded();
            return (Microsoft.SqlServer.Management.Smo.Backup)Activator.CreateInstance(_smoextended.GetType("Microsoft.SqlServer.Management.Smo.Backup"));
        }


        
        private static void CheckSmoLoaded()
        {
            // A single missing assembly triggers a reload of all five.
            if ( _sfc == null || 
                 _connectionInfo == null || 
                 _smo == null ||
                 _smoextended == null ||
                 _sqlEnum == null)
                TryLoadSmo2017();
        }

        private static void TryLoadSmo2017()
        {
            try
            {
                // Each Assembly.Load needs the exact version and public key token. If one call
                // throws, the fields already assigned keep their values and the rest stay null.
                _sfc = Assembly.Load(
                    "Microsoft.SqlServer.ConnectionInfo, Version=15.100.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                _connectionInfo = Assembly.Load(
                    "Microsoft.SqlServer.ConnectionInfo, Version=15.100.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                _smo = Assembly.Load(
                    "Microsoft.SqlServer.Smo, Version=15.100.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                _smoextended = Assembly.Load(
                    "Microsoft.SqlServer.SmoExtended, Version=15.100.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                _sqlEnum = Assembly.Load(
                    "Microsoft.SqlServer.SqlEnum, Version=15.100.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
            }
            catch (Exception e)
            {
                // The failure is logged, then rethrown so callers see the original load exception.
                Log.Error(e, "Can`t load MS SQL SMO 2017");
                throw;
            }
        }
    }
}
