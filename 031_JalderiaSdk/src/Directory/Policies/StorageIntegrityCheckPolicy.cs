/*
 * Keeps the storage-integrity-check maintenance policy's list of check objects as rules of the
 * CheckStorageIntegrity group. It converts between the StorageIntegrityCheckObject values that
 * callers see and the JalderiaCheckIntegrityRule values stored through the base class. The setter
 * turns each object into one rule keyed by catalog id and session ids. When an object has no
 * catalog, the setter instead expands the first such object into one rule for every catalog of
 * MaintainedStorage. The getter reverses this by finding each rule's catalog and sessions in
 * MaintainedStorage, so that storage must be set before reading. All access runs under latch, and
 * a completed write sets IsDirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Синглетон, метод создания см. <see cref="M:Jalderia.Sdk.Directory.PoliciesDirectory.AddStorageIntegrityCheckPolicy" />.
    /// </summary>
    public sealed class StorageIntegrityCheckPolicy : MaintenancePolicy
    {
        /// <summary>
        /// Runs once before the type is first used and hands it to AddRaisedProperties;
        /// CheckObjects below carries [RaisedProperty].
        /// </summary>
        static StorageIntegrityCheckPolicy()
        {
            AddRaisedProperties(typeof(StorageIntegrityCheckPolicy));
        }

        /// <summary>
        /// Создает правила задания на обслуживание.
        /// <para>Не добавляет правило в базу данных.</para>
        /// </summary>
        /// <param name="infrastructure"></param>
        public StorageIntegrityCheckPolicy(Infrastructure infrastructure):base(infrastructure,JalderiaMaintenanceMode.StorageIntegrityCheck)
        {
        }
        /// <summary>
        /// Every rule that CheckObjects reads or writes belongs to this one rule group.
        /// </summary>
        private const JalderiaPolicyRuleType CheckIntegrityRuleType = JalderiaPolicyRuleType.CheckStorageIntegrity;
        /// <summary>
        /// Used for a policy described by info, which is kept as PolicyInfo; the public constructor
        /// does not assign PolicyInfo.
        /// </summary>
        internal StorageIntegrityCheckPolicy(Infrastructure infrastructure,JalderiaPolicyInfo info) : base(infrastructure,JalderiaMaintenanceMode.StorageIntegrityCheck)
        {
            PolicyInfo = info;
        }

        #region Properties
        /// <summary>
        /// Каталоги, которые обножаются политикой. Нельзя указать одновременно и этот массив, и <see cref="StorageIntegrityCheckObject.Catalog"/> в <see cref="CheckObjects"/> равный <see langword="null"/>
        /// </summary>
        [RaisedProperty]
        public IEnumerable<StorageIntegrityCheckObject> CheckObjects
        {
            set
            {
                lock (latch)
                {
                    // A null list is handed to SetMultipleRuleRawValues as is; IsDirty is still
                    // set and the notification is still raised.
                    if (value == null)
                    {
                        SetMultipleRuleRawValues<StorageIntegrityCheckObject>(CheckIntegrityRuleType, value);
                    }
                    else
                    {
                        // A catalog-less object switches to covering every catalog: only the first
                        // such object's Mode and UseHash are used, and the other objects in the
                        // list, with or without catalogs, are ignored.
                        if (value.Any(el => el.Catalog == null))
                        {
                            IntegrityCheckMode mode = value.First(el => el.Catalog == null).Mode;
                            bool useHash = value.First(el => el.Catalog == null).UseHash;
                            // This check runs after Mode and UseHash are read. A catalog-less
                            // request with no storage fails here with ApplicationException, before
                            // any rule is written or IsDirty is set.
                            if (MaintainedStorage == null)
                            {
                                throw new ApplicationException("Maintained storage isn't specified. Specify storage first or specify catalogs id");
                            }
                            var rules = new List<JalderiaCheckIntegrityRule>();
                            // Example: a storage with catalogs A and B and a catalog-less object
                            // with mode M gives two rules, one per catalog, each listing all of
                            // that catalog's session ids with mode M and the same hash flag.
                            foreach (Catalog ctlg in MaintainedStorage.Catalogs)
                            {
                                // One rule is collected per catalog and all are stored together.
                                rules.Add(new JalderiaCheckIntegrityRule
                                                                               {
                                                                                   catalogId = ctlg.Id,
                                                                                   sessionIds = ctlg.Sessions.Select
                                                                                       (s => s.Id),
                                                                                   mode = mode,
                                                                                   UseHash = useHash
                                                                               });
                            }
                            SetMultipleRuleRawValues(CheckIntegrityRuleType, rules);
                        }
                        else
                        {
                            // Each object maps to exactly one rule; a null Sessions gives null
                            // sessionIds rather than an empty list.
                            SetMultipleRuleRawValues(CheckIntegrityRuleType, value.Select(v => new JalderiaCheckIntegrityRule
                                                                                                   {
                                                                                                       catalogId = v.Catalog.Id,
                                                                                                       sessionIds = v.Sessions!=null?v.Sessions.Select(session => session.Id).ToArray():null ,
                                                                                                       mode = v.Mode,
                                                                                                       UseHash = v.UseHash
                                                                                                   }) );
                        }
                        
                    }
                    IsDirty = true;
                }
                // Raised after the lock is released, under the name "Catalogs".
                NotifyPropertyChanged("Catalogs");
            }

            // An iterator: nothing, including taking the lock, runs until the caller starts
            // enumerating.
            get
            {
                lock (latch)
                {
                    foreach (JalderiaCheckIntegrityRule checkIntegrityPolicyRule in Rules.GetUnsortedGroup(CheckIntegrityRuleType))
                    {
                        JalderiaCheckIntegrityRule rule = checkIntegrityPolicyRule;
                        // First throws InvalidOperationException if a stored rule names a catalog
                        // that MaintainedStorage does not contain.
                        Catalog ctlg = MaintainedStorage.Catalogs.First(catalog => catalog.Id == checkIntegrityPolicyRule.catalogId);
                        // Sessions filters the catalog's sessions down to those whose ids the rule
                        // lists; listed ids with no matching session simply drop out.
                        var v = new StorageIntegrityCheckObject
                                {
                                    UseHash = checkIntegrityPolicyRule.UseHash,
                                    Mode = checkIntegrityPolicyRule.mode,
                                    Catalog =ctlg,
                                    Sessions = ctlg.Sessions.Where(session => rule.sessionIds.Contains(session.Id))
                                };
                        
                        yield return v;
                    }
                }
            }
        }


        #endregion

        
    }
}
