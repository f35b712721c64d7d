/*
 * Holds one policy rule as a JalderiaPolicyRuleInfo record and moves it to and from the directory
 * through Infrastructure.PolicyManager. Properties read and write that record under SyncRoot, and
 * setters mark the object dirty. An Id of Guid.Empty means the rule isn't in the directory yet:
 * Add needs that state, while Refresh and Update need a non-empty Id. Every whole-record
 * replacement goes through RuleInfo, which checks the type, raises change notifications and clears
 * the dirty flag.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Searching;

namespace Jalderia.Sdk.Directory.Policies
{
    public class PolicyRule : DirectoryObject
    {
        /// <summary>
        /// The record every property reads. RuleInfo replaces it as a whole, while the setters edit
        /// it field by field.
        /// </summary>
        private JalderiaPolicyRuleInfo ruleInfo;

        static PolicyRule()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(PolicyRule));
        }

        public PolicyRule(Infrastructure infrastructure, JalderiaPolicyRuleType ruleType)
            : base(infrastructure)
        {
            if (ruleType == JalderiaPolicyRuleType.Undefined)
            {
                throw new ArgumentOutOfRangeException("ruleType");
            }

            ruleInfo.type = ruleType;
            // A new rule gets a default name made of the type name, an underscore and the current
            // UTC time formatted as yyyy-MM-dd HH:mm:ss.fff in invariant culture. Two rules of one
            // type created in different milliseconds therefore get different names.
            ruleInfo.name = string.IsNullOrEmpty(ruleInfo.name) ? ruleType.ToString() + '_' + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) : ruleInfo.name + ruleType + '_' + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Wraps a record from the directory as it is; unlike the public constructor, it does not
        /// check the type.
        /// </summary>
        internal PolicyRule(Infrastructure infrastructure, JalderiaPolicyRuleInfo ruleInfo)
            : base(infrastructure)
        {
            this.ruleInfo = ruleInfo;
        }

        [RaisedProperty]
        public Guid Id
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.id;
                }
            }
        }

        [RaisedProperty]
        public string Name
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.name;
                }
            }

            set
            {
                // Null, empty and whitespace-only names are rejected here, and Add refuses such a
                // name as well.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("policy rule name cannot be null or empty string");
                }

                lock (SyncRoot)
                {
                    ruleInfo.name = value;
                    // IsDirty is set under the lock, while the change notification is raised after
                    // the lock is released.
                    IsDirty = true;
                }

                NotifyPropertyChanged("Name");
            }
        }

        [RaisedProperty]
        public DateTime CreationTime
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.creationTime;
                }
            }
        }

        [RaisedProperty]
        public DateTime ModificationTime
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.modificationTime;
                }
            }
        }

        [RaisedProperty]
        internal JalderiaPolicyRuleType RuleType
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.type;
                }
            }
        }

        [RaisedProperty]
        internal bool Shared
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.shared;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    // Shared can be changed only while Id is empty, before Add. Reading Id here
                    // takes SyncRoot again, which is allowed because C# locks are reentrant.
                    if (Id != Guid.Empty)
                    {
                        throw new InvalidOperationException("shared property can be changed for disconnected object only");
                    }

                    ruleInfo.shared = value;
                    IsDirty = true;
                }

                NotifyPropertyChanged("Shared");
            }
        }

        [RaisedProperty]
        internal object Parameters
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo.parameters;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    // Any object is accepted; readers such as FileGroup and InstallationPolicy
                    // cast or type-check it.
                    ruleInfo.parameters = value;
                    IsDirty = true;
                }

                NotifyPropertyChanged("Parameters");
            }
        }

        internal JalderiaPolicyRuleInfo RuleInfo
        {
            get
            {
                lock (SyncRoot)
                {
                    return ruleInfo;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    // The type is fixed for the life of the object. A record of another type
                    // throws, so a FileGroup built as an inclusion can't take an exclusion record.
                    if (ruleInfo.type != value.type)
                    {
                        throw new InvalidOperationException(string.Format("value type:{0} does not match rule type:{1}", value.type, ruleInfo.type));
                    }

                    ruleInfo = value;
                    // Notifications are raised for the replaced record, then IsDirty is cleared,
                    // since the object now matches a record rather than holding local edits.
                    NotifyChangedProperties();
                    IsDirty = false;
                }
            }
        }

        public override void Refresh()
        {
            try
            {
                lock (SyncRoot)
                {
                    // A disconnected rule has nothing to read back, so it is refused before the
                    // directory is called.
                    if (Id == Guid.Empty)
                    {
                        throw new InvalidOperationException(
                            string.Format("Cannot read policy rule data from the directory, object is disconnected, policy rule name:{0}",
                                          Name));
                    }

                    // Only the id is filled in. GetRule fills in the rest through the ref argument
                    // and returns false when no rule with that id exists.
                    var info = new JalderiaPolicyRuleInfo { id = Id };
                    if (!Infrastructure.PolicyManager.GetRule(ref info))
                    {
                        throw new InvalidOperationException(
                            string.Format("Cannot read policy rule data from the directory, object is not found, policy rule name:{0}, id:{1}",
                                          Name,
                                          Id));
                    }

                    // The record from the directory replaces the local one, dropping any unsaved
                    // edits.
                    RuleInfo = info;
                    if (IsDirty)
                    {
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy rule data has been read from the directory, all changes are discarded, policy rule name:{0}, id:{1}", Name, Id);
                        IsDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh policy rule data, policy rule name:{0}, id:{1}", Name, Id);
                throw;
            }
        }

        public override bool Update()
        {
            bool updated = false;
            try
            {
                lock (SyncRoot)
                {
                    if (Id == Guid.Empty)
                    {
                        throw new InvalidOperationException(
                            string.Format("Cannot write policy rule data to the directory, object is disconnected, policy rule name:{0}",
                                          Name));
                    }

                    // Only changed objects are sent. An unchanged one is logged and false is
                    // returned without calling the directory.
                    if (IsDirty)
                    {
                        JalderiaPolicyRuleInfo info = RuleInfo;
                        // UpdateRule gets a copy of the record by ref. False means the server
                        // rejected it as a conflict; the local edits then stay and IsDirty remains
                        // set.
                        updated = Infrastructure.PolicyManager.UpdateRule(ref info);
                        if (updated)
                        {
                            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy rule data has been written to the directory, all changes are saved, policy rule name:{0}, id:{1}", Name, Id);
                            // On success the record returned by the server replaces the local one
                            // and clears IsDirty.
                            RuleInfo = info;
                        }
                        else
                        {
                            Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "policy rule data has not been written because of update conflict on the server side, policy rule name:{0}, id:{1}", Name, Id);
                        }
                    }
                    else
                    {
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy rule data has not been written because the object is not changed, policy rule name:{0}, id:{1}", Name, Id);
                    }
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot write policy rule data to the directory, policy rule name:{0}, id:{1}", Name, Id);
                throw;
            }

            // True only when a dirty record was written; false both for an unchanged object and
            // for a conflict.
            return updated;
        }

        /// <summary>
        /// Replaces the record with one already obtained elsewhere; unlike Refresh, it makes no
        /// directory call.
        /// </summary>
        internal void RefreshInternal(JalderiaPolicyRuleInfo info)
        {
            try
            {
                lock (SyncRoot)
                {
                    RuleInfo = info;
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "rule has been refreshed at the policy rules local collection, rule id:{0}, name {1}", info.id, info.name);
            }
            catch (Exception ex)
            {
                // Failures such as a type mismatch are traced and swallowed, and the previous
                // record stays in place.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh policy rule data at local collection, rule id:{0}", Id);
            }
        }

        internal void Add(Policy policy)
        {
            try
            {
                lock (SyncRoot)
                {
                    JalderiaPolicyRuleInfo info = RuleInfo;
                    // Checks run in order: a name, a defined type, an empty Id, then a policy link
                    // unless the rule is shared.
                    if (string.IsNullOrWhiteSpace(info.name))
                    {
                        throw new InvalidOperationException("rule name is not specified");
                    }

                    if (info.type == JalderiaPolicyRuleType.Undefined)
                    {
                        throw new InvalidOperationException("policy rule type is not specified");
                    }

                    if (info.id != Guid.Empty)
                    {
                        throw new InvalidOperationException(string.Format("policy rule object has been already registered in the directory, id:{0}", info.id));
                    }

                    // A null policy is allowed only for shared rules, and a given policy must
                    // itself already have an Id in the directory.
                    if (policy == null)
                    {
                        if (!Shared)
                        {
                            throw new ArgumentNullException("policy", "non-shared policy rule must be linked to the policy");
                        }
                    }
                    else if (policy.Id == Guid.Empty)
                    {
                        throw new InvalidOperationException("cannot add policy rule for disconnected policy object");
                    }

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "try to add policy rule data to the directory, rule name:{0}", Name);
                    // With a policy, the rule is created linked to that policy's Id; without one,
                    // it is created on its own.
                    if (policy != null)
                    {
                        Infrastructure.PolicyManager.CreateRule(ref info, policy.Id);
                    }
                    else
                    {
                        Infrastructure.PolicyManager.CreateRule(ref info);
                    }

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new policy rule data has been written to the directory, all changes are saved, rule name:{0}, id:{1}", Name, Id);
                    // The record as left by CreateRule replaces the local one, so the object picks
                    // up what CreateRule wrote into it through ref.
                    RuleInfo = info;
                    IsDirty = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and rethrown. The record is replaced only after CreateRule
                // returns, so a failed create leaves the object disconnected.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add new policy rule to the directory, rule name:{0}", Name);
                throw;
            }
        }

        internal override void Add()
        {
            // The parameterless Add passes no policy, so it works only for rules with Shared set,
            // such as FileGroup.
            Add(null);
        }
    }
}
