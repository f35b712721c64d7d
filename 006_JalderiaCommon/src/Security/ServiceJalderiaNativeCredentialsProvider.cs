/*
 * Supplies the Jalderia credentials of the local computer. The computer's directory id, found at
 * construction or on first use, serves as the host key for a credential lookup. The resulting
 * AuthorityCredentials object is cached for later calls. GetCredentials does all of this under a
 * lock, and a missing id or a failed lookup throws JalderiaException without caching anything.
 */
using System;

using Jalderia.Base.Errors;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Credentials provider for guaranteed get credentials for <b>CURRENT</b> computer 
    /// </summary>
    public class ServiceJalderiaNativeCredentialsProvider : ICredentialProvider
    {
        #region Data

        /// <summary>
        /// Cached result: null until a lookup succeeds, after which GetCredentials returns it
        /// without looking up again.
        /// </summary>
        private AuthorityCredentials credentials;

        private readonly IJalderiaDirectoryManager directoryManager;
        private readonly IJalderiaCredentialsProvider credentailsManager;

        /// <summary>
        /// Serializes GetCredentials, so concurrent first calls perform one lookup and share the
        /// cached result.
        /// </summary>
        private readonly object latch = new object();

        /// <summary>
        /// Guid.Empty means the local computer id is not known yet.
        /// </summary>
        private Guid computerId = Guid.Empty;

        /// <summary>
        /// Tries to learn the computer id once. If the directory returns an empty id, it stays
        /// empty and GetCredentials tries again.
        /// </summary>
        public ServiceJalderiaNativeCredentialsProvider(IJalderiaCredentialsProvider credProvider, IJalderiaDirectoryManager directoryManager)
        {
            credentailsManager = credProvider;
            this.directoryManager = directoryManager;
            JalderiaComputerInfo computer;
            this.directoryManager.GetLocalComputer(out computer);
            if (computer.id != Guid.Empty)
            {
                computerId = computer.id;
            }
        }

        #endregion

        #region ICredentialProvider implementation

        /// <summary>
        /// Get current service credentials
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Jalderia.Base.Errors.JalderiaException"/>
        public AuthorityCredentials GetCredentials()
        {
            lock (latch)
            {
                if (credentials != null)
                {
                    return credentials;
                }
                // Looks the id up again, and an id that is still empty throws
                // LocalComputerIdNotFound.
                if (computerId == Guid.Empty)
                {
                    JalderiaComputerInfo computer;

                    directoryManager.GetLocalComputer(out computer);
                    if (computer.id != Guid.Empty)
                    {
                        computerId = computer.id;
                    }
                    else
                    {
                        throw new JalderiaException(JalderiaErrorId.LocalComputerIdNotFound);
                    }
                }
                JalderiaCredential credential = new JalderiaCredential
                {
                    credentialType = JalderiaCredentialType.Jalderia,
                    host = computerId.ToString()
                };

                // Looked up with type Jalderia and the computer id as host. A failed lookup is not
                // cached, so the next call tries again.
                if (credentailsManager.GetCredential(ref credential))
                {
                    credentials = new AuthorityCredentials(credential.userName, credential.password, credential.domain, AuthorityType.Jalderia);
                }
                else
                {
                    throw new JalderiaException(String.Format("Cannot get credentials for local computer '{0}'", computerId));
                }
            }
            // Read after the lock is released; the shown code never clears the field once it is
            // set.
            return credentials;
        }

        /// <summary>
        /// Get current service credentials
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        /// <exception cref="Jalderia.Base.Errors.JalderiaException"/>
        public AuthorityCredentials GetCredentials(string host)
        {
            return null;
        }

        #endregion

        #region Object override

        /// <summary>
        /// Shows an empty user name until credentials have been loaded.
        /// </summary>
        public override String ToString()
        {
            return String.Format("[ServiceCredentialsProvider {0} for computer id = {1}]",
                credentials == null ? String.Empty : credentials.UserName, computerId);
        }

        #endregion
    }
}
