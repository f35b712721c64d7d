using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VALSAFEN.Client.Core.ExternalLibrary
{
    /// <summary>
    /// Hands the file scans of a backup to the external libraries (such as the anti-virus library
    /// of 040's AvgLibraryCommunicator): the library of highest priority that is available and has
    /// scanning enabled scans the file.
    /// </summary>
    public class ExternalLibraryManager
    {
        private const uint MessageLength = 1024;

        private readonly List<ILibraryCommunicator> _libraries;

        public ExternalLibraryManager(IEnumerable<ILibraryCommunicator> libraries)
        {
            _libraries = libraries.OrderByDescending(l => l.Priority).ToList();
        }

        /// <summary>
        /// A file no library scans counts as clean.
        /// </summary>
        public ScanResult ScanFile(string filePath)
        {
            var library = _libraries.FirstOrDefault(l => l.IsAvailable() && l.IsScanningEnabled());
            if (library == null)
            {
                return new ScanResult(false, string.Empty);
            }

            var message = new StringBuilder((int)MessageLength);
            var infected = library.ScanFile(filePath, message, MessageLength);
            return new ScanResult(infected, message.ToString());
        }

        public class ScanResult
        {
            public ScanResult(bool infected, string infectionName)
            {
                Infected = infected;
                InfectionName = infectionName;
            }

            public bool Infected { get; }

            public string InfectionName { get; }
        }
    }
}
