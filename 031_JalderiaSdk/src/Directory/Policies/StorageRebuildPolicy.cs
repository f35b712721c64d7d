/*
 * Holds the settings of the storage rebuild policy as two single rules: the id of the storage to
 * rebuild and an integrity-check rule carrying the check mode. Storage resolves the stored id
 * against Infrastructure.Storages on each read. CheckMode falls back to JalderiaChecknrepair when
 * no check rule exists. Both setters update their rule under latch, mark the policy dirty and
 * raise a change notification once the lock is released.
 */
using System;
using System.Linq;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// This policy cannot be created manually. Use PoliciesDirectory.GetPolicy() to create instance of StorageRebuildPolicy.
    /// </summary>
    /// <seealso cref="Jalderia.Sdk.Directory.PoliciesDirectory.GetStorageRebuildPolicy"/>
    internal sealed class StorageRebuildPolicy : Policy
    {
        static StorageRebuildPolicy()
        {
            AddRaisedProperties(typeof(StorageRebuildPolicy));
        }

        /// <summary>
        /// Internal only; the component is fixed to StorageMgr.
        /// </summary>
        internal StorageRebuildPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.StorageRebuild, true)
        {
            ComponentId = JalderiaComponentFlag.StorageMgr;
        }

        #region Properties

        [RaisedProperty]
        public Storage Storage
        {
            get
            {
                lock (latch)
                {
                    Guid storageId;
                    // Returns null both when no id rule exists and when the stored id matches none
                    // of the infrastructure's storages.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.RebuildStorageId, out storageId))
                    {
                        return
                            Infrastructure.Storages.FirstOrDefault(
                                storage => storage.Id == storageId);
                    }
                    return null;
                }
            }
            set
            {
                lock (latch)
                {
                    // Null is passed through with Storage as the type argument; otherwise only the
                    // Guid is stored, not the object.
                    if (value == null)
                    {
                        SetSingleRuleValue<Storage>(JalderiaPolicyRuleType.RebuildStorageId, value);    
                    }
                    else
                    {
                        SetSingleRuleValue(JalderiaPolicyRuleType.RebuildStorageId, value.Id);    
                    }
                    
                    IsDirty = true;
                }
                NotifyPropertyChanged("Storage");
            }
        }

        [RaisedProperty]
        public IntegrityCheckMode CheckMode
        {
            get
            {
                lock (latch)
                {
                    JalderiaCheckIntegrityRule integrityRule;
                    // Example: with no CheckStorageIntegrity rule the getter reports
                    // JalderiaChecknrepair, though nothing is stored until the setter runs.
                    return
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.CheckStorageIntegrity, out integrityRule)
                            ? integrityRule.mode
                            : IntegrityCheckMode.JalderiaChecknrepair;
                }
            }
            set
            {
                lock (latch)
                {
                    // Each set replaces the whole rule: catalogId is Guid.Empty and sessionIds is
                    // null, and UseHash is not assigned, so it keeps its default.
                    SetSingleRuleValue(JalderiaPolicyRuleType.CheckStorageIntegrity,
                                       new JalderiaCheckIntegrityRule
                                           {
                                               catalogId = Guid.Empty,
                                               mode = value,
                                               sessionIds = null
                                           });
                    IsDirty = true;
                }
                NotifyPropertyChanged("CheckMode");
            }
        }

        #endregion
    }
}
