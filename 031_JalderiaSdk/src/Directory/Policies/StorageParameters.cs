/*
 * Plain holder for a storage's name, address, encryption settings, encryption credential host and
 * virtual disk parameters, either filled in by the caller or copied from a StorageParams.
 */
using Jalderia.ObjectModel.DataStorage;
using Jalderia.Base.Encryption;
using Jalderia.Base.VirtualDisk;

namespace Jalderia.Sdk.Directory.Policies
{
    public class StorageParameters
    {
        public StorageParameters()
        {
            
        }

        /// <summary>
        /// Copies the five values one to one; a null parameters argument throws
        /// NullReferenceException at the first read.
        /// </summary>
        internal StorageParameters(StorageParams parameters)
        {
            Name = parameters.Name;
            Address = parameters.Address;
            EncryptionParams = parameters.EncryptionParams;
            EncryptionCredentialHost = parameters.EncryptionCredentialHost;
            VirtualDiskParams = parameters.VirtualDiskParams;
        }

        public string Name { get; set; }
        public string Address { get; set; }
        public EncryptionParams EncryptionParams { get; set; }
        public string EncryptionCredentialHost { get; set; }
        public VirtualDiskParams VirtualDiskParams { get; set; }
    }
}
