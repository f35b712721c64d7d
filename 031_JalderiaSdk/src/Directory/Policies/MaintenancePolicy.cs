/*
 * Base class for maintenance policies. They are always bound to the GLOBAL_DEDUPLICATION component
 * and carry a MAINTENANCE_MODE rule holding the mode given to the constructor. One storage is
 * exposed through a MAINTENANCE_STORAGES rule that stores a Guid array. It is read and written
 * under SyncObj, and property changes are announced after the lock is released.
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
    /// Maintenance policy.
    /// </summary>
    public abstract class MaintenancePolicy : Policy
    {
        internal MaintenancePolicy(Infrastructure infrastructure, JalderiaMaintenanceMode mode)
            : base(infrastructure, JalderiaPolicyType.MAINTENANCE, true)
        {
            this.ComponentId = JalderiaComponentFlag.GLOBAL_DEDUPLICATION;
            this.Rules.Add(new PolicyRule(Infrastructure, JalderiaPolicyRuleType.MAINTENANCE_MODE) { Name = this.Name, Parameters = mode });
        }

        /// <summary>
        /// Gets/sets the storage for policy run.
        /// </summary>
        [RaisedProperty]
        public Storage MaintainedStorage
        {
            get
            {
                lock (SyncObj)
                {
                    Guid[] storageIds;
                    // Only the first id in the array is used. A missing array, an empty array or
                    // Guid.Empty all make the property return null.
                    GetSingleRuleValue(JalderiaPolicyRuleType.MAINTENANCE_STORAGES, out storageIds);
                    Guid storageId = storageIds == null ? Guid.Empty : storageIds.FirstOrDefault();

                    if (storageId == Guid.Empty)
                        return null;

                    return Infrastructure.Storages.FirstOrDefault(storage => storage.Id == storageId);
                }
            }
            set
            {
                lock (SyncObj)
                {
                    // Null stores a null rule value; any other storage is stored as a one-element
                    // array holding its Id.
                    if (value == null)
                        SetSingleRuleValue(JalderiaPolicyRuleType.MAINTENANCE_STORAGES, value);
                    else
                        SetSingleRuleValue(JalderiaPolicyRuleType.MAINTENANCE_STORAGES, new Guid[] { value.Id });

                    IsDirty = true;
                }
                NotifyPropertyChanged("MaintainedStorage");
            }
        }
    }
}
