/*
 * Base class for the installer's custom actions; it sets a fixed run order and provides session
 * logging. A static entry point in each subclass creates an instance and calls Run, which wraps
 * LoadProperties and then RunInternal in ExecuteMethod. LoadProperties splits
 * Session.CustomActionData on PropertySplitter into a positional array for the subclass's
 * ApplyProperties, so fields set there are ready when RunInternal starts. ExecuteMethod logs
 * start, done or the error message and then rethrows, so each nested wrapper logs the same failure
 * as it passes up.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Deployment.WindowsInstaller;
using VALSAFEN.Installer.WixSharp.Tools;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public abstract class VALSAFENCustomAction
    {
        protected abstract void ApplyProperties(params string[] properties);

        protected abstract void RunInternal();

        protected Session Session { get; }

        /// <summary>
        /// Subclasses return false to keep CustomActionData values, such as passwords, out of the
        /// log.
        /// </summary>
        protected virtual bool LogsPropertyValues => true;

        /// <summary>
        /// Delimiter between values in CustomActionData. Whatever builds that data must join the
        /// values with the same string for the positions in ApplyProperties to match.
        /// </summary>
        public const string PropertySplitter = "{6E19FA76-B941-427F-8A77-76975ECCC7B0}";

        protected VALSAFENCustomAction(Session session)
        {
            Session = session;
        }

        #region session logger helper

        protected virtual void LoadProperties()
        {
            this.ExecuteMethod(() =>
            {
                string[] properties = Session.CustomActionData.ToString().Split(PropertySplitter).ToArray();

                if (LogsPropertyValues)
                    LogValue("Properties Raw:", Session.CustomActionData.ToString());
                // The count is logged even when the values themselves are hidden.
                LogValue("Properties Count", properties.Length);
                if (LogsPropertyValues)
                    LogValue("Properties", string.Join(",", properties));

                ApplyProperties(properties);
            });
        }

        protected virtual void LogMethodStart([CallerMemberName] string methodName = null)
        {
            LogMethodStart(Session, GetType(), methodName);
        }

        protected static void LogMethodStart(Session session, Type executorType = null, [CallerMemberName] string methodName = null)
        {
            // With a null executorType the type-name part is empty, so static entry points log
            // lines such as ".Uninstaller: Executing...".
            session.Log($@"
		====================================
		{executorType?.Name}.{methodName}: Executing...");
        }

        protected virtual void LogValue(string valueName, object value)
        {
            LogValue(Session, GetType(), valueName, value);
        }

        protected static void LogValue(Session session, Type executorType, string valueName, object value)
        {
            session.Log($@"		{executorType.Name}.{valueName}: {value}");
        }

        protected virtual void LogMethodDone([CallerMemberName] string methodName = null)
        {
            LogMethodDone(Session, GetType(), methodName);
        }

        protected static void LogMethodDone(Session session, Type executorType = null, [CallerMemberName] string methodName = null)
        {
            session.Log($@"		{executorType?.Name}.{methodName}: Done
		====================================
");
        }

        protected virtual void LogMethodError(Exception ex, [CallerMemberName] string methodName = null)
        {
            LogMethodError(Session, ex, GetType(), methodName);
        }

        protected static void LogMethodError(Session session, Exception ex, Type executorType = null, [CallerMemberName] string methodName = null)
        {
            // Only the message is logged, not the stack trace or inner exceptions.
            session.Log($@"		{executorType?.Name}.{methodName}: Error. {ex.Message}");
        }

        protected virtual void ExecuteMethod(Action action, [CallerMemberName] string methodName = null)
        {
            ExecuteMethod(Session, action, GetType(), methodName);
        }

        protected static void ExecuteMethod(Session session, Action action, Type executorType = null, [CallerMemberName] string methodName = null)
        {
            try
            {
                LogMethodStart(session, executorType, methodName);

                action();

                LogMethodDone(session, executorType, methodName);
            }
            catch (Exception ex)
            {
                LogMethodError(session, ex, executorType, methodName);
                // A bare throw keeps the original stack trace and lets outer wrappers log and
                // handle the exception.
                throw;
            }
        }

        #endregion

        public void Run()
        {
            // methodName becomes "Run", so the log nests as Run, then LoadProperties, then any
            // wrapped steps of the subclass.
            this.ExecuteMethod(() =>
            {
                LoadProperties();
                RunInternal();
            });
        }
    }
}
