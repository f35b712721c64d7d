/*
 * Holds the process-wide shared context: a single instance made by the static constructor, a log
 * manager set up with a console factory at Trace level, a window manager, and the cached
 * application folder. The instance constructor also assigns itself to Context.I, so each
 * construction replaces what Context.I holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.SharedContext
{
    internal sealed class SharedContext : ISharedContext, IDisposable
    {
        private static readonly ISharedContext Instance;

        private readonly ISharedLogManager _logManager;
        private string _applicationFolder;
        public WindowManager WindowManager { get; } = new WindowManager();

        static SharedContext()
        {
            Instance = new SharedContext();
        }

        public static ISharedContext I
        {
          get
          {
            return Instance;
          }
        }

        public SharedContext()
        {
          Context.I = this;
          
          _logManager = new Logging.LogManager();
          _logManager.Setup(new ConsoleLogFactory(LogLevel.Trace));
        }

        public ISharedLogManager LogManager
        {
          get { return _logManager; }
        }

        /// <summary>
        /// Computed once and then cached. Design mode gives a fixed install path; otherwise it is
        /// the folder of the assembly that contains this class.
        /// </summary>
        public string ApplicationFolder
        {
            get
            {
                if (!string.IsNullOrEmpty(_applicationFolder))
                    return _applicationFolder;
                
                return _applicationFolder = Design.Mode
                    ? @"C:\Program Files (x86)\Online Backup and Recovery Manager\"
                    : Path.GetDirectoryName(Assembly.GetAssembly(typeof (SharedContext)).Location);
            }
        }

        public void Dispose()
        {
        }
    }
}
