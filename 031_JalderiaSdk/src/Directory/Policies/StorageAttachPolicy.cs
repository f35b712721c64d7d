/*
 * Defines the storage-attach policy, whose two settings, the storage to attach and the integrity
 * check mode, are kept as single rules of the underlying policy. Reads and writes happen under
 * SyncRoot. Each setter replaces its rule, marks the policy dirty and raises the change
 * notification while still holding the lock. The storage rule keeps only a JalderiaStorageInfo,
 * and the getter maps it back to a Storage by looking up its id in Infrastructure.Storages.
 */
using System;
using System.Linq;

using Jalderia.Common;
using Jalderia.Base.Storage;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class StorageAttachPolicy : Policy
    {
        static StorageAttachPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(StorageAttachPolicy));
        }

        internal StorageAttachPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.StorageAttach, true)
        {
            // Set after the base constructor has run with the StorageAttach policy type.
            ComponentId = JalderiaComponentFlag.StorageAttach;
        }

        /// <summary> Gets or sets Storage Attach policy storage. </summary>
        [RaisedProperty]
        public Storage Storage
        {
            get
            {
                lock(SyncRoot)
                {
                    JalderiaStorageInfo storageInfo;

                    // Returns null both when no rule is stored and when the stored id matches no
                    // storage currently in Infrastructure.Storages.
                    if(GetSingleRuleValue(JalderiaPolicyRuleType.StorageAttach, out storageInfo))
                        return Infrastructure.Storages.FirstOrDefault(storage => storage.Id == storageInfo.id);

                    return null;
                }
            }
            set
            {
                lock(SyncRoot)
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.StorageAttach, value.StorageInfo);

                    IsDirty = true;

                    NotifyPropertyChanged("Storage");
                }
            }
        }

        /// <summary> Gets or sets Storage Attach policy integrity check mode. </summary>
        [RaisedProperty]
        public IntegrityCheckMode CheckMode
        {
            get
            {
                lock(SyncRoot)
                {
                    JalderiaCheckIntegrityRule rule;

                    GetSingleRuleValue(JalderiaPolicyRuleType.CheckIntegrity, out rule);

                    return rule.mode;
                }
            }
            set
            {
                lock(SyncRoot)
                {
                    // The whole rule is rebuilt on each write, with an empty catalog id and no
                    // session ids, so only the mode carries over.
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.CheckIntegrity,
                        new JalderiaCheckIntegrityRule{
                            catalogId = Guid.Empty,
                            mode = value,
                            sessionIds = null
                        });

                    IsDirty = true;

                    NotifyPropertyChanged("CheckMode");
                }
            }
        }
    }
}
