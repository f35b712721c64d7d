/*
 * Base for restore policies that records where the backup being restored lives: storage, catalog,
 * session and recovery time. The session is held only in a field, and the other three are stored
 * as policy rules. Setting Session checks it against the current catalog, then sets BackupCatalog
 * and RecoveryTime from it. Setting BackupCatalog checks it against the current session and sends
 * its storage to BackupStorage, or for temporary storage to a PhysicalRecoveryPolicy's
 * TemporaryStorage. The getters resolve the stored ids back to objects through the
 * infrastructure's storages and catalogs.
 */
using System;
using System.Linq;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
    public abstract class RecoveryPolicy : Policy
    {
        /// <summary>
        /// Kept only in memory; unlike the other location settings it is not written to a rule.
        /// </summary>
        private Session session;

        /// <summary>
        /// Every recovery policy is created with the restore policy type.
        /// </summary>
        internal RecoveryPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.jalderiaPolicyRestore, true)
        {
        }

        [RaisedProperty]
        public Session Session
        {
            get
            {
                lock (SynchronizerObject)
                    return session;
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // All checks run before anything is written, so a rejected session leaves the
                    // catalog, time and session unchanged.
                    if (value == null)
                        throw new ArgumentNullException(@"Session");

                    if (value.Catalog == null)
                        throw new ArgumentNullException(@"Catalog");

                    if (BackupCatalog != null && BackupCatalog.Id != value.Catalog.Id)
                        throw new System.ApplicationException(String.Format("Specified session {0} doesn't contains by catalog {1}", value.Id, BackupCatalog.Id));

                    // Setting BackupCatalog takes SynchronizerObject again, which works because a
                    // C# lock is reentrant on the same thread. Its checks compare against the
                    // previous session, since the field is assigned only afterwards.
                    BackupCatalog = value.Catalog;
                    // The recovery point is the session's creation time.
                    RecoveryTime = value.CreationTime;
                    session = value;
                }

                NotifyPropertyChanged(@"Session");
            }
        }

        [RaisedProperty]
        public Catalog BackupCatalog
        {
            get
            {
                lock (SynchronizerObject)
                {
                    Guid catalogId;
                    // The catalog is looked up in TemporaryStorage of a PhysicalRecoveryPolicy first,
                    // then through BackupStorage, so if neither holds it this returns null even when
                    // the catalog id is stored.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationCatalog, out catalogId))
                    {
                        PhysicalRecoveryPolicy physicalPolicy = this as PhysicalRecoveryPolicy;
                        if (physicalPolicy != null && physicalPolicy.TemporaryStorage != null)
                        {
                            Catalog temporaryCatalog = physicalPolicy.TemporaryStorage.Catalogs.FirstOrDefault(catalog1 => catalog1.Id == catalogId);
                            if (temporaryCatalog != null)
                                return temporaryCatalog;
                        }
                        // Otherwise the catalog is looked up in BackupStorage. The result is null
                        // when that storage is not set or has no catalog with the id.
                        return BackupStorage == null ? null : BackupStorage.Catalogs.FirstOrDefault(catalog1 => catalog1.Id == catalogId);
                    }
                    return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                        throw new ArgumentNullException(@"Catalog");

                    // Rejects a catalog other than the one the current session belongs to.
                    if (Session != null && Session.Catalog.Id != value.Id)
                        throw new ApplicationException(string.Format(@"Specified catalog {0} hasn't session {1}", value.Id, Session.Id));

                    if (value.Storage == null)
                        throw new ArgumentNullException(@"Storage");

                    // Temporary storage is recorded only for PhysicalRecoveryPolicy, in its
                    // TemporaryStorage. Other policy types throw before the catalog id is stored.
                    if (value.Storage.IsTemporary)
                    {
                        if (this is PhysicalRecoveryPolicy)
                            ((PhysicalRecoveryPolicy)this).TemporaryStorage = value.Storage;
                        else
                            throw new System.ApplicationException(string.Format("Policy type isn't supported for restore from temporary storage"));
                    }
                    else
                    {
                        BackupStorage = value.Storage;
                    }

                    // Only the catalog id is stored, and the getter looks the catalog up again on
                    // each read.
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationCatalog, value.Id);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"BackupCatalog");
            }
        }

        [RaisedProperty]
        public bool OverwriteExisting
        {
            get
            {
                // The flag is whether the overwrite rule exists, not a stored value.
                lock (SynchronizerObject)
                    return GetRuleExistence(JalderiaPolicyRuleType.jalderiaPostRestoreRuleOverwriteExisted);
            }

            set
            {
                lock (SynchronizerObject) 
                {
                    SetRuleExistence(JalderiaPolicyRuleType.jalderiaPostRestoreRuleOverwriteExisted, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"OverwriteExisting");
            }
        }

        [RaisedProperty]
        internal Storage BackupStorage
        {
            get
            {
                lock (SynchronizerObject)
                {
                    Guid storageId;
                    // Resolves the stored id against Infrastructure.Storages. The result is null
                    // when no id is stored or no storage matches it.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationStorage, out storageId))
                        return Infrastructure.Storages.FirstOrDefault(storage1 => storage1.Id == storageId);
                    return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                        SetSingleRuleValue<Storage>(JalderiaPolicyRuleType.jalderiaBackupLocationStorage, null);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationStorage, value.Id);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"BackupStorage");
            }
        }

        [RaisedProperty]
        internal DateTime? RecoveryTime
        {
            get
            {
                lock (SynchronizerObject)
                {
                    DateTime time;
                    // Returns null when no time rule is stored.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationTime, out time))
                        return time;
                    else
                        return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // A null value is passed through as the rule value.
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupLocationTime, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"RecoveryTime");
            }
        }
    }
}
