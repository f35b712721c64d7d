using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Синглетон, метод создания см. <see cref="M:Jalderia.Sdk.Directory.PoliciesDirectory.AddStorageRetentionPolicy" />.
    /// </summary>
    public sealed class StorageRetentionPolicy : MaintenancePolicy
    {
        static StorageRetentionPolicy()
        {
            AddRaisedProperties(typeof (StorageRetentionPolicy));
        }

        /// <summary>
        /// Создает правила задания на обслуживание.
        /// <para>Не добавляет правило в базу данных.</para>
        /// </summary>
        /// <param name="infrastructure"></param>
        public StorageRetentionPolicy(Infrastructure infrastructure):base(infrastructure,JalderiaMaintenanceMode.StorageRetention)
        {
        }

        internal StorageRetentionPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info) : base(infrastructure,JalderiaMaintenanceMode.StorageRetention)
        {
            PolicyInfo = info;
        }

        /// <summary>
        /// В задании удаляются только файлы, которые находятся в архивной зоне.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [purge archived only]; otherwise, <c>false</c>.
        /// </value>
        [RaisedProperty]
        public bool PurgeArchivedOnly//Удаляет только только архивные файлы
        {
            get
            {
                lock (latch)
                {
                    // The flag is the presence of the rule itself, not a stored value: true
                    // exists, false is absent.
                    return GetRuleExistence(JalderiaPolicyRuleType.PurgeArchivedFilesOnly);
                }
            }
            set
            {
                lock (latch)
                {
                    // Setting false removes the rule.
                    SetRuleExistence(JalderiaPolicyRuleType.PurgeArchivedFilesOnly, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("PurgeArchivedOnly");
            }
        }
    }
}
