using System;
using Jalderia.Base;
using Jalderia.Sdk.Messaging;
using CredentialType = Jalderia.Common.Security.JalderiaCredentialType;

namespace Jalderia.Sdk.Security
{
    /// <summary>
    /// Represents storage encryption credential in resource discovery system.
    /// </summary>
    public sealed class StorageEncryptionCredential : Credential
    {
        /// <summary>
        /// Storage Encryption credential constructor. 
        /// </summary>
        /// <param name="infrastructure">Infrastructure value.</param>
        /// <param name="passphrase">Passphrase value.</param>
        public StorageEncryptionCredential(Infrastructure infrastructure,string passphrase)
            : base(infrastructure, CredentialType.StorageEncryption)
        {
            // The passphrase is kept as the credential password.
            this.Password = passphrase;
            // A fresh GUID makes each host unique, so Add never replaces an earlier
            // storage-encryption credential.
            base.Host = string.Format("StorageEncryption_" + Guid.NewGuid());
        }

        /// <summary>
        /// Host value.
        /// </summary>
        [RaisedProperty]
        public override string Host
        {
            get
            {
                return base.Host;
            }
            set
            {
                // Host is fixed by the constructor; writing it always throws.
                throw new NotSupportedException("cannot set Host manually for passphrase");
            }
        }
    }
}
