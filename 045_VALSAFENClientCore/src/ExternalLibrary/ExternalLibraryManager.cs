using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Operations.Logger;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;

namespace VALSAFEN.Client.Core.ExternalLibrary
{
    /// <summary>
    /// The partner libraries (ILibraryCommunicator, such as 040's avgsos.dll communicator) that the
    /// backup engine consults; only those whose library is present count, the higher Priority
    /// first. FingerprintResolver asks it to scan each file before upload.
    /// </summary>
    public class ExternalLibraryManager : Logged
    {
        private const uint ScanMessageLength = 1024;
        private readonly ILibraryCommunicator[] _communicators;

        public ExternalLibraryManager(IEnumerable<ILibraryCommunicator> communicators)
        {
            _communicators = Guard.AgainstNull(communicators, nameof(communicators))
                .Where(c => c.IsAvailable())
                .OrderByDescending(c => c.Priority)
                .ToArray();
        }

        /// <summary>
        /// The first library with scanning enabled that reports the file infected gives the
        /// infection name; with none, the file is clean.
        /// </summary>
        public IsFileInfectedResponse ScanFile(string filePath)
        {
            foreach (var communicator in _communicators.Where(c => c.IsScanningEnabled()))
            {
                var message = new StringBuilder((int)ScanMessageLength);
                if (communicator.ScanFile(filePath, message, ScanMessageLength))
                {
                    Log.Warn("{0} is infected: {1}", filePath, message);
                    return new IsFileInfectedResponse { Infected = true, InfectionName = message.ToString() };
                }
            }
            return new IsFileInfectedResponse { Infected = false };
        }
    }
}
