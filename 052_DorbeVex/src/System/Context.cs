using Operations.Logger;
using Operations.Logger.Destinations;

namespace System
{
    class Context
    {
        static Context _context;
        public Context()
        {
            LogManager = new DorbeVex.Features.Upgrade.Logging.UpgradeLogManager();
        }

        /// <summary>
        /// The instance is created on the first read of I, and its log manager is set once in the
        /// constructor.
        /// </summary>
        public static Context I => _context ?? (_context = new Context());

        private DorbeVex.Features.Upgrade.Logging.UpgradeLogManager _logManager;

        public DorbeVex.Features.Upgrade.Logging.UpgradeLogManager LogManager
        {
            get => _logManager;
            private set => _logManager = value;
        }
    }
} 
