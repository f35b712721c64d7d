/*
 * Process-wide singleton that reads the debug flag from configuration once, on first access to
 * Instance. Its TraceSource is created only in debug mode, on first request. It writes to a new
 * numbered file under the application data Log\Configuration folder, and outside debug mode it
 * stays null.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Jalderia.Common.Security
{
    public class JalderiaRemotingDebug
    {
        private bool debugMode;
        private TextWriterTraceListener listener;
        /// <summary>
        /// Lazy&lt;T&gt; with this constructor is thread-safe by default, so the configuration
        /// check runs once and debugMode never changes afterwards.
        /// </summary>
        private static readonly Lazy<JalderiaRemotingDebug> lazy = new Lazy<JalderiaRemotingDebug>(() =>                                                                                                          
            new JalderiaRemotingDebug
            {
                debugMode = ConfigurationHelpers.IsDebugMode()
            });
        private readonly object latch = new object();
        private TraceSource traceSource;

        public static JalderiaRemotingDebug Instance
        {
            get { return lazy.Value; }
        }

        private JalderiaRemotingDebug()
        {
        }

        public bool IsDebugMode
        {
            get
            {
                return debugMode;
            }
        }

        /// <summary>
        /// Returns null when debug mode is off. Callers must allow for that.
        /// </summary>
        public TraceSource TraceSource
        {
            get
            {
                // Double-checked locking: the unlocked test avoids taking the lock after creation,
                // and the locked test stops two racing threads from both creating a source and a
                // file.
                if (traceSource == null && IsDebugMode)
                {
                    lock(latch)
                    {
                        if (traceSource == null)
                        {
                            traceSource = new TraceSource("JalderiaRemotingDebug");
                            var dir = Path.Combine(ConfigurationHelpers.GetJalleroAppDataPath(), "Log", "Configuration");
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            var logFile = Path.Combine(dir, "Jalderia.RBAC.Profiling");
                            // Picks the first unused index starting at 0. For example, if
                            // ...Profiling0.log and ...Profiling1.log exist, the file is
                            // ...Profiling2.log.
                            var i = 0;
                            while (File.Exists(logFile + i + ".log"))
                            {
                                i ++;
                            }

                            logFile = logFile + i + ".log";

                            // FileShare.Read lets other processes read the log while this one
                            // holds it open for writing.
                            listener = new TextWriterTraceListener(new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
                            traceSource.Listeners.Add(listener);
                        }
                    }
                }
               
                return traceSource;
            }
        }
    }
}
