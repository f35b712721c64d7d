/*
 * Exposes a backup policy's settings as typed properties over its rule list: the backup storage,
 * lifetime retention, the number of parallel sessions and the preallocated virtual disk flag. Each
 * getter reads its rule under SyncObj, through GetSingleRuleValue or GetRuleExistence. Setters
 * write the rule under the same lock and mark the policy dirty. They raise the property-changed
 * notification only after the lock is released. A storage with an empty Id is not written as a
 * rule; it goes to PhysicalBackupPolicy.TemporaryStorage instead.
 */
using System;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Validator for backup policy
    /// </summary>
    public abstract class BackupPolicy : Policy
    {
        /// <summary>
        /// Internal, so only subclasses in this assembly can create one, and it always passes the
        /// BACKUP policy type to the base.
        /// </summary>
        internal BackupPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.BACKUP, true)
        {
        }

        /// <summary>
        /// Property representing backup storage for specific policy.
        /// If policy does not contains backup storage - BackupPolicy.BackupStorage will be null.
        /// </summary>
        [RaisedProperty]
        public Storage BackupStorage
        {
            get
            {
                lock (SyncObj)
                {
                    Guid backupStorageId;
                    // The success flag is ignored. If no storage in Infrastructure.Storages has
                    // the resulting id, FirstOrDefault gives null.
                    GetSingleRuleValue(JalderiaPolicyRuleType.BACKUP_STORAGE, out backupStorageId);
                    return Infrastructure.Storages.FirstOrDefault(storage1 => storage1.Id == backupStorageId);
                }
            }
            set
            {
                lock (SyncObj)
                {
                    // A storage with a non-empty Id is kept by reference as a BACKUP_STORAGE rule.
                    // An empty Id marks it as temporary, which only PhysicalBackupPolicy accepts;
                    // any other subclass throws ApplicationException.
                    if (value.Id != Guid.Empty)
                    {
                        SetSingleRuleValue(JalderiaPolicyRuleType.BACKUP_STORAGE, value.Id);
                        IsDirty = true;
                    }
                    else
                    {
                        // temporary storage
                        var policy = this as PhysicalBackupPolicy;
                        if (policy != null)
                            policy.TemporaryStorage = value;
                        else
                            throw new ApplicationException(string.Format("Policy type isn't support backup to temporary storage"));
                    }
                }

                // This runs on both setter paths but not when the exception is thrown. It sits
                // outside the lock, so handlers run without holding SyncObj.
                NotifyPropertyChanged("BackupStorage");
            }
        }

        /// <summary>
        /// Property representing lifetime retention rules for specific policy.
        /// </summary>
        [RaisedProperty]
        public LifetimeRetention? LifetimeRetention
        {
            get 
            {
                lock (SyncObj)
                {
                    JalderiaLifetimeRetentionRule lifetimeRetention;
                    // Returns null only when the rule is absent; otherwise the rule's fields are
                    // copied into a new LifetimeRetention.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.LIFETIME_RETENTION, out lifetimeRetention))
                        return new LifetimeRetention
                        {
                            Lifetime = lifetimeRetention.lifetime,
                            MaxSize = lifetimeRetention.maxSize,
                        };
                    
                    return null;
                }
            }
            set 
            {
                lock (SyncObj)
                {
                    // Null does not remove the rule. It stores TimeSpan.MaxValue and
                    // Int64.MaxValue, so the getter afterwards returns a value holding those
                    // maxima rather than null.
                    SetSingleRuleValue(JalderiaPolicyRuleType.LIFETIME_RETENTION,
                        value == null
                        ? new JalderiaLifetimeRetentionRule { lifetime = TimeSpan.MaxValue, maxSize = Int64.MaxValue }
                        : new JalderiaLifetimeRetentionRule { lifetime = value.Value.Lifetime, maxSize = value.Value.MaxSize });
                    IsDirty = true;
                }
                NotifyPropertyChanged("LifetimeRetention");
            }
        }

        /// <summary>
        /// The amount of parallel backup sessions, which can be performed.
        /// </summary>
        [RaisedProperty]
        public int? MaxSessionCount
        {
            get 
            {
                lock (SyncObj)
                {
                    Int32 concurentBackupNumber;
                    // A missing STORAGE_CONCURENT_STREAMS rule is reported as null rather than a
                    // count.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.STORAGE_CONCURENT_STREAMS, out concurentBackupNumber))
                        return concurentBackupNumber;

                    return null;
                }
            }
            set 
            {
                lock (SyncObj)
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.STORAGE_CONCURENT_STREAMS, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("MaxSessionCount");
            }
        }

        /// <summary>
        /// Preallocated virtual disk storage optimization.
        /// </summary>
        [RaisedProperty]
        public bool PreallocatedVirtualDisk
        {
            get
            {
                lock (SyncObj)
                {
                    // The flag is the presence of the rule itself; it has no stored value.
                    return GetRuleExistence(JalderiaPolicyRuleType.PREALLOCATED_VIRTUAL_DISK);
                }
            }

            set
            {
                lock (SyncObj)
                {
                    // True adds the rule and false removes it.
                    SetRuleExistence(JalderiaPolicyRuleType.PREALLOCATED_VIRTUAL_DISK, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("PreallocatedVirtualDisk");
            }
        }
    }
}
