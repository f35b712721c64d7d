/*
 * Wraps ADO.NET commands and connections so callers pass positional values instead of building
 * parameters, and adds a SQLite free-space check. The connection overloads build a command through
 * CreateCommand, which fills it through FillParameters, then run the command and dispose it. The
 * command overloads refill an existing command's parameters before running it, so one command can
 * be reused with new values.
 */
using VALSAFEN.SharedEverywhere;
using System;
using System.Data;
using VALSAFEN.Client.Core.DB.Schemas;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.DB
{
    public static class DatabaseExtensions
    {
        /// <summary>
        /// Parameters set on the command earlier are replaced, because FillParameters clears the
        /// collection first.
        /// </summary>
        public static int ExecuteNonQuery(this IDbCommand command, params object[] parameters)
        {
            command.AgainstNull("command");

            FillParameters(command, parameters);

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The returned command is not disposed here, so the caller owns it; the connection
        /// overloads of ExecuteNonQuery and ExecuteScalar dispose it in a using block.
        /// </summary>
        public static IDbCommand CreateCommand(this IDbConnection connection, string commandText, params object[] parameters)
        {
            connection.AgainstNull("connection");
            commandText.AgainstNullOrEmpty("commandText");

            var command = connection.CreateCommand();
            command.CommandText = commandText;
            FillParameters(command, parameters);

            return command;
        }

        public static int ExecuteNonQuery(this IDbConnection connection, string commandText,
            params object[] parameters)
        {
            connection.AgainstNull("connection");
            commandText.AgainstNullOrEmpty("commandText");

            using (var command = CreateCommand(connection, commandText, parameters))
                return command.ExecuteNonQuery();
        }

        public static object ExecuteScalar(this IDbConnection connection, string commandText, params object[] parameters)
        {
            connection.AgainstNull("connection");
            commandText.AgainstNullOrEmpty("commandText");

            using (var command = CreateCommand(connection, commandText, parameters))
                return command.ExecuteScalar();
        }

        public static object ExecuteScalar(this IDbCommand command, params object[] parameters)
        {
            command.AgainstNull("command");

            FillParameters(command, parameters);

            return command.ExecuteScalar();
        }

        /// <summary>
        /// Each value becomes an unnamed parameter, added in array order, so the values bind by
        /// position to the placeholders in CommandText. An empty array leaves the command with no
        /// parameters.
        /// </summary>
        public static void FillParameters(this IDbCommand command, params object[] parameters)
        {
            command.AgainstNull("command");

            command.Parameters.Clear();
            foreach (var parameter in parameters)
            {
                var arg = command.CreateParameter();
                arg.Value = parameter;

                command.Parameters.Add(arg);
            }
        }

        /// <summary>
        /// Run VACUUM command in case of sqlite database if need to cleanup it.
        /// </summary>
        /// <param name="connection">Opened sqlite connection</param>
        /// <param name="beforeVacuum">Optional action to call before VACUUM begin</param>
        public static void VacuumIfNeed(this IDbConnection connection, Action beforeVacuum = null)
        {
            connection.AgainstNull("connection");

            // Vacuums only when free pages times page size reaches the 100.MB() threshold. For
            // example, 30000 free pages of 4096 bytes give 122,880,000 bytes, which passes. A
            // freelist count of zero returns before page_size is queried.
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA freelist_count;";
                var freelistCount = DorbeVex.Common.DB.DatabaseRow.CastTo<long>(command.ExecuteScalar());
                if (freelistCount == 0)
                    return;

                command.CommandText = "PRAGMA page_size;";
                var pageSize = DorbeVex.Common.DB.DatabaseRow.CastTo<long>(command.ExecuteScalar());
                if (freelistCount * pageSize < 100.MB())
                    return;

                // The callback runs only when VACUUM is about to run, not on either early return.
                beforeVacuum?.Invoke();

                command.CommandText = "VACUUM;";
                command.ExecuteNonQuery();
            }
        }
    }
}
