/*
 * Declares an internal WCF contract whose one-way-shaped operation receives a batch of used-space
 * records, one per user and system, and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupSynchronizationService
{
    [ServiceContract]
    [EndpointIdentifier("Internal_BackupSynchronizationService")]
    public interface IBackupSynchronizationService
    {
        [OperationContract]
        void SynchronizeUsedSpace(List<BackupDataItem> backupData);
    }


    /// <summary>
    /// Without DataContract attributes, the serializer includes every public read/write property.
    /// </summary>
    public class BackupDataItem
    {
        public string Username { get; set; }
        public string SystemName { get; set; }
        public long UsedSpace { get; set; }
        public DateTime LastBackupDate { get; set; }
    }
}
