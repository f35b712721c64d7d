using System;
using System.Collections.Generic;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// CredentialsProvider component: reads a stored credential by its host and type.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaCredentialsProvider
    {
        /// <summary>
        /// Fills the credential found for credential.host and credential.credentialType; false when none is stored.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetCredential(ref JalderiaCredential credential);
    }

    /// <summary>
    /// CredentialsManager component: the credential storage that the SDK edits.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaCredentialsManager : IJalderiaCredentialsProvider
    {
        [AllowedRole(Permission.Administrator)]
        void SetCredential(JalderiaCredential credential);

        [AllowedRole(Permission.Administrator)]
        void SetCredential(JalderiaCredential credential, Guid computerId);

        [AllowedRole(Permission.Administrator)]
        void DeleteCredential(string host, JalderiaCredentialType credentialType);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaCredential> EnumCredentials();
    }
}
