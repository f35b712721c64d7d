namespace Jalderia.Sdk.Directory.Policies
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using Common;
    using Messaging;
    using Jalderia.Base.Tracing;

    /// <summary>
    /// Representation of policy in Policy Manager.
    /// </summary>
    public class Policy : DirectoryObject
    {
        private JalderiaPolicyInfo policyInfo;

        private PolicyRuleCollection rules;

        private PolicyComputerCollection computers;

        private PolicyTaskCollection tasks;

        private PolicyEventCollection events;

        private Schedule schedule;

        static Policy()
        {
            // Registers this type's [RaisedProperty] members once, before any instance exists.
            InfrastructureObservableObject.AddRaisedProperties(typeof(Policy));
        }

        internal Policy(Infrastructure infrastructure, JalderiaPolicyType policyType, bool createDefault = true) : base(infrastructure)
        {
            // Unknown cannot be saved; Add also rejects it, and this check catches it earlier.
            if (policyType == JalderiaPolicyType.Unknown)
            {
                throw new ArgumentOutOfRangeException("policyType");
            }

            // With createDefault false the caller must supply the policy info afterwards; the id
            // and name stay at their default values until then.
            if (createDefault)
            {
                // create anonymous policy
                if (this.Id == Guid.Empty)
                {
                    this.Id = Guid.NewGuid();
                }

                //// create default policy info for consistency with policy manager
                this.policyInfo.type = policyType;
                // This gives a default name that is never blank, so Add's name check passes. For
                // example, a Schedule-type policy created at 14:03:07.250 UTC would be named
                // "Schedule 2024-05-01 14:03:07.250", formatted with the invariant culture so it
                // does not depend on locale.
                this.policyInfo.name = policyType + " " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        internal Policy(Infrastructure infrastructure, JalderiaPolicyType policyType, JalderiaPolicyInfo info)
            : this(infrastructure, policyType, false)
        {
            // Assigning through the property also drops the caches and clears the dirty flag set
            // by the chained constructor.
            this.PolicyInfo = info;
        }

        #region Raised properties

        /// <summary>
        /// Gets or sets the unique policy identifier.
        /// </summary>
        /// <value>
        /// The unique policy identifier.
        /// </value>
        [RaisedProperty]
        public Guid Id
        {
            get
            {
                return this.policyInfo.id;
            }

            private set
            {
                this.policyInfo.id = value;
                this.NotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the policy name.
        /// </summary>
        /// <value>
        /// The policy name.
        /// </value>
        [RaisedProperty]
        public string Name
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.name;
                }
            }

            set
            {
                // Whitespace-only names are also rejected, keeping Add's name check consistent
                // with this setter.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("policy name cannot be null or empty string");
                }

                lock (this.syncRoot)
                {
                    this.policyInfo.name = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the component identifier.
        /// </summary>
        /// <value>
        /// The component identifier.
        /// </value>
        [RaisedProperty]
        public JalderiaComponentFlag ComponentId
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.componentMask;
                }
            }

            protected set
            {
                // None and any mask that includes RelayUpdate are rejected, even when combined
                // with other flags.
                if (value == JalderiaComponentFlag.None || value.HasFlag(JalderiaComponentFlag.RelayUpdate))
                {
                    throw new ArgumentException(string.Format("componet {0} is not allowed", value));
                }

                lock (this.syncRoot)
                {
                    this.policyInfo.componentMask = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("ComponentId");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Policy"/> is disabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if disabled; otherwise, <c>false</c>.
        /// </value>
        [RaisedProperty]
        public bool Disable
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.disable;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.policyInfo.disable = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("Disable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Policy"/> is one shot.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this policy is one shot; otherwise, <c>false</c>.
        /// </value>
        [RaisedProperty]
        public bool IsOneshot
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.oneshot;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.policyInfo.oneshot = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("IsOneshot");
            }
        }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        /// <value>
        /// The creation time.
        /// </value>
        [RaisedProperty]
        public DateTime CreationTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.creationTime;
                }
            }
        }

        /// <summary>
        /// Gets the modification time.
        /// </summary>
        /// <value>
        /// The modification time.
        /// </value>
        [RaisedProperty]
        public DateTime ModificationTime
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.modificationTime;
                }
            }
        }

        /// <summary>
        /// Gets or sets the policy description.
        /// </summary>
        /// <value>
        /// The policy description.
        /// </value>
        [RaisedProperty]
        public string Description
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.description;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.policyInfo.description = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets the computers collection.
        /// </summary>
        /// <value>
        /// The computers.
        /// </value>
        [RaisedProperty]
        public PolicyComputerCollection Computers
        {
            // computers collection internally holds references to policy
            // so collection cannot be initialized with object initializer in constructor 
            // because policy constructor is not completed
            get
            {
                // Double-checked creation: the first test skips the lock once the collection
                // exists, and the second prevents two threads from each creating one.
                if (this.computers == null)
                {
                    lock (this.syncRoot)
                    {
                        if (this.computers == null)
                        {
                            this.computers = new PolicyComputerCollection(this);
                        }
                    }
                }

                return this.computers;
            }
        }

        /// <summary>
        /// Gets or sets the helpdesk tag.
        /// </summary>
        /// <value>
        /// The tag.
        /// </value>
        [RaisedProperty]
        public string HelpdeskTag
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.helpdeskTag;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.policyInfo.helpdeskTag = value;
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("HelpdeskTag");
            }
        }

        /// <summary>
        /// Gets or sets the schedule of policy.
        /// </summary>
        /// <value>
        /// The schedule.
        /// </value>
        [RaisedProperty]
        public Schedule Schedule
        {
            get
            {
                // The cached schedule is returned without the lock; it is only cleared by the
                // PolicyInfo setter.
                if (this.schedule != null)
                {
                    return this.schedule;
                }

                lock (this.syncRoot)
                {
                    JalderiaScheduleRule rule;
                    // A schedule exists only if a Schedule rule with JalderiaScheduleRule
                    // parameters is present; otherwise null is returned and nothing is cached, so
                    // each later read searches the rules again.
                    if (this.GetSingleRuleValue(JalderiaPolicyRuleType.Schedule, out rule))
                    {
                        // The concrete schedule class is chosen from the rule's period; a period
                        // not handled by CreateSchedule throws here.
                        this.schedule = this.CreateSchedule(rule.period);
                        this.schedule.ScheduleRule = rule;
                        return this.schedule;
                    }

                    return null;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    // A null schedule removes the Schedule rule; otherwise the rule receives the
                    // schedule's own rule parameters.
                    if (value == null)
                    {
                        // IsDirty is not set here; the change shows through the rule collection's
                        // own dirty state.
                        this.SetSingleRuleValue<Schedule>(JalderiaPolicyRuleType.Schedule, value);
                    }
                    else
                    {
                        this.SetSingleRuleValue(JalderiaPolicyRuleType.Schedule, value.ScheduleRule);
                    }

                    this.schedule = value;
                }

                this.NotifyPropertyChanged("Schedule");
            }
        }

        /// <summary>
        /// Maximum number of retries
        /// </summary>
        [RaisedProperty]
        public int? MaxRetryCount
        {
            get
            {
                int retryCount;
                lock (this.syncRoot)
                {
                    if (this.GetSingleRuleValue(JalderiaPolicyRuleType.RetryCount, out retryCount))
                    {
                        return retryCount;
                    }

                    return null;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    // A null value removes the RetryCount rule, so the getter then returns null
                    // rather than zero.
                    this.SetSingleRuleValue(JalderiaPolicyRuleType.RetryCount, value);
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("MaxRetryCount");
            }
        }

        /// <summary>
        /// Retry interval
        /// </summary>
        [RaisedProperty]
        public TimeSpan? RetryInterval
        {
            get
            {
                TimeSpan interval;
                lock (this.syncRoot)
                {
                    if (this.GetSingleRuleValue(JalderiaPolicyRuleType.RetryInterval, out interval))
                    {
                        return interval;
                    }

                    return null;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    // A null value removes the rule; a non-null value creates the rule if needed
                    // and overwrites its parameters.
                    this.SetSingleRuleValue(JalderiaPolicyRuleType.RetryInterval, value);
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("RetryInterval");
            }
        }

        /// <summary>
        /// WakeOnLAN
        /// </summary>
        [RaisedProperty]
        public bool WakeOnLan
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.GetRuleExistence(JalderiaPolicyRuleType.WakeOnLan);
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.SetRuleExistence(JalderiaPolicyRuleType.WakeOnLan, value);
                    this.IsDirty = true;
                }

                this.NotifyPropertyChanged("WakeOnLan");
            }
        }

        /// <summary>
        /// Repeat adding tasks by Time Window policy on creation BS task
        /// </summary>
        public bool RetryTaskOnBSAvailable
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.GetRuleExistence(JalderiaPolicyRuleType.TaskRecalculationOnSiteAvailableAction);
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.SetRuleExistence(JalderiaPolicyRuleType.TaskRecalculationOnSiteAvailableAction, value);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Timeout for repeating tasks by WindowInterval policy on creation BS task
        /// </summary>
        public TimeSpan? WindowInterval
        {
            get
            {
                TimeSpan interval;
                lock (this.syncRoot)
                {
                    // This shares its rule type with RetryTaskOnBSAvailable. Setting an interval
                    // therefore also turns that flag on, clearing it removes the rule and the
                    // flag, and a rule added through the flag has no parameters, so this returns
                    // null.
                    if (this.GetSingleRuleValue(JalderiaPolicyRuleType.TaskRecalculationOnSiteAvailableAction, out interval))
                    {
                        return interval;
                    }

                    return null;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this.SetSingleRuleValue(JalderiaPolicyRuleType.TaskRecalculationOnSiteAvailableAction, value);
                    this.IsDirty = true;
                }
            }
        }
        
        /// <summary>
        /// Gets the event rules applied to this policy.
        /// </summary>
        /// <value>
        /// The events.
        /// </value>
        [RaisedProperty]
        public PolicyEventCollection Events
        {
            get
            {
                if (this.events == null)
                {
                    lock (this.syncRoot)
                    {
                        if (this.events == null)
                        {
                            this.events = new PolicyEventCollection(this);
                        }
                    }
                }

                return this.events;
            }
        }

        /// <summary>
        /// Gets the task rules applied to this policy.
        /// </summary>
        /// <value>
        /// The tasks.
        /// </value>
        [RaisedProperty]
        public PolicyTaskCollection Tasks
        {
            get
            {
                if (this.tasks == null)
                {
                    lock (this.syncRoot)
                    {
                        if (this.tasks == null)
                        {
                            this.tasks = new PolicyTaskCollection(this);
                        }
                    }
                }

                return this.tasks;
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsDirty
        {
            get
            {
                // Reading Schedule here can build and cache the schedule object from the rules, so
                // checking dirtiness has that side effect. Rules, Computers and Schedule each
                // track their own changes, so the policy counts as changed if any one of them
                // does, even when base.IsDirty is false.
                return base.IsDirty || this.Rules.IsDirty || this.Computers.IsDirty || (this.Schedule != null && this.Schedule.IsDirty);
            }

            protected set
            {
                base.IsDirty = value;
            }
        }

        internal JalderiaPolicyType PolicyType
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.policyInfo.type;
                }
            }
        }

        #region Internals

        internal PolicyRuleCollection Rules
        {
            // rules collection internally holds reference to policy
            // so collection cannot be initialized with object initializer in constructor 
            // because policy constructor is not completed
            get
            {
                if (this.rules == null)
                {
                    lock (this.syncRoot)
                    {
                        if (this.rules == null)
                        {
                            this.rules = new PolicyRuleCollection(this);
                        }
                    }
                }

                return this.rules;
            }
        }

        internal JalderiaPolicyInfo PolicyInfo
        {
            // Child collections hold the live edits, so this getter folds them back into
            // policyInfo before returning it. The order matters: the schedule is written into its
            // rule first, so the rule list copied afterwards carries the current schedule.
            get
            {
                lock (this.syncRoot)
                {
                    // compose actual policy info from child rules
                    if (this.Computers.IsDirty)
                    {
                        // The computer list is rebuilt only when the collection has changed;
                        // otherwise the ids last received from the server are left untouched.
                        this.policyInfo.Computers = new List<Guid>(this.Computers.Select(computer => computer.ComputerInfo.id));
                    }

                    if (this.Schedule != null && this.Schedule.IsDirty)
                    {
                        PolicyRule rule = this.Rules.FirstOrDefault(rule1 => rule1.RuleType == JalderiaPolicyRuleType.Schedule);
                        // Only a rule that already holds schedule parameters is overwritten; a
                        // Schedule with no backing rule is left for the Schedule setter to add.
                        if (rule != null && rule.Parameters is JalderiaScheduleRule)
                        {
                            rule.Parameters = this.Schedule.ScheduleRule;
                        }
                    }

                    if (this.Rules.IsDirty)
                    {
                        this.policyInfo.Rules = new List<JalderiaPolicyRuleInfo>(this.Rules.Select(rule => rule.RuleInfo));
                    }

                    return this.policyInfo;
                }
            }

            // Replacing the info drops every cached child collection and the schedule, so the next
            // access rebuilds them from the new data instead of showing stale items. The object is
            // then marked clean because it now matches what was supplied.
            set
            {
                lock (this.syncRoot)
                {
                    this.policyInfo = value;
                    this.rules = null;
                    this.computers = null;
                    this.events = null;
                    this.tasks = null;
                    this.schedule = null;
                    // Listeners are notified while the lock is held, so handlers run inside it.
                    this.NotifyChangedProperties();
                    this.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Reads fresh data from the directory.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                lock (this.syncRoot)
                {
                    // An empty id means the object has no identity on the server to read from.
                    if (this.Id == Guid.Empty)
                    {
                        // manager object is disconnected
                        throw new InvalidOperationException(string.Format("Cannot read policy data from the directory, object is disconnected, policy name:{0}", this.Name));
                    }

                    JalderiaPolicyInfo info = new JalderiaPolicyInfo { id = this.Id };
                    // The request carries only the id; the manager fills in the rest by reference
                    // and returns false when no policy has that id.
                    if (!this.Infrastructure.PolicyManager.GetPolicy(ref info))
                    {
                        throw new InvalidOperationException(string.Format("Cannot read policy data from the directory, object is not found, policy name:{0}, id:{1}", this.Name, this.Id));
                    }

                    // The setter already clears the dirty flag, so the check below only fires if
                    // reading IsDirty still finds child changes.
                    this.PolicyInfo = info;
                    if (this.IsDirty)
                    {
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy data has been read from the directory, all changes are discarded, policy name:{0}, id:{1}", this.Name, this.Id);
                        this.IsDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and then rethrown unchanged; this also covers the
                // disconnected and not-found cases above.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh policy data, policy name:{0}, id:{1}", this.Name, this.Id);
                throw;
            }
        }

        /// <summary>
        /// Writes changed data to the directory.
        /// </summary>
        /// <returns>
        /// <c>True</c> if data was written to the directory, otherwise <c>false</c>.
        /// </returns>
        public override bool Update()
        {
            // verify if policy must have additional parameters 
            string errorMessage;
            // This check runs before the lock and before the disconnected check, so a policy with
            // forbidden rules fails even when it is disconnected.
            if (this.HasForbiddenRules(out errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }

            bool updated = false;
            try
            {
                lock (this.syncRoot)
                {
                    if (this.Id == Guid.Empty)
                    {
                        // manager object is disconnected
                        throw new InvalidOperationException(string.Format("Cannot write policy data to the directory, object is disconnected, policy name:{0}", this.Name));
                    }

                    if (this.IsDirty)
                    {
                        // save modified data
                        JalderiaPolicyInfo info = this.PolicyInfo;
                        // A false result means the server refused the write because of a conflict.
                        // The local changes stay dirty so the caller can refresh or retry.
                        updated = this.Infrastructure.PolicyManager.UpdatePolicyAndRules(ref info);
                        if (updated)
                        {
                            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy data has been written to the directory, all changes are saved, policy name:{0}, id:{1}", this.Name, this.Id);
                            // Reloading from the server's reply picks up server-set fields and
                            // resets the child caches.
                            this.PolicyInfo = info; // to get updated modification time
                            this.IsDirty = false;
                        }
                        else
                        {
                            Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "policy data has not been written because of update conflict on the server side, policy name:{0}, id:{1}", this.Name, this.Id);
                        }
                    }
                    else
                    {
                        // no changes
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy data has not been written because the object is not changed, policy name:{0}, id:{1}", this.Name, this.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot write policy data to the directory, policy name:{0}, id:{1}", this.Name, this.Id);
                throw;
            }

            return updated;
        }

        /// <summary>
        /// Unlike Refresh, this takes data already fetched by the caller and does not contact the
        /// server.
        /// </summary>
        internal void RefreshInternal(JalderiaPolicyInfo info)
        {
            try
            {
                lock (this.syncRoot)
                {
                    this.PolicyInfo = info;
                }

                // Values come from info rather than this object, so the message shows exactly what
                // was applied.
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy has been refreshed at the local collection, policy name:{0}, id:{1}", info.name, info.id);
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh policy at local collection, id:{0}", this.Id);
                throw;
            }
        }

        internal override void Add()
        {
            try
            {
                lock (this.syncRoot)
                {
                    // verify if policy must have additional parameters 
                    string errorMessage;
                    if (this.HasForbiddenRules(out errorMessage))
                    {
                        throw new InvalidOperationException(errorMessage);
                    }

                    JalderiaPolicyInfo info = this.PolicyInfo;

                    // Checks run on the composed info, so they cover the current child state as
                    // well.
                    if (string.IsNullOrWhiteSpace(info.name))
                    {
                        throw new InvalidOperationException("policy name is not specified");
                    }

                    if (info.type == JalderiaPolicyType.Unknown)
                    {
                        throw new InvalidOperationException("policy type is not specified");
                    }

                    // write policy data
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "try to add policy data to the directory, policy name:{0}", this.Name);
                    // Unlike Update, there is no conflict result here; any failure from the
                    // manager is reported by an exception and traced below.
                    this.Infrastructure.PolicyManager.CreatePolicyAndRules(ref info);

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new policy data has been written to the directory, all changes are saved, policy name:{0}, id:{1}", this.Name, this.Id);
                    this.PolicyInfo = info; // to get updated modification time
                    this.IsDirty = false;
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add new policy to the directory, policy name:{0}", this.Name);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Gets the value of rule parameter based on the single occurrence of the rule in the policy.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="parameter">Value of the rule parameter.</param>
        /// <returns>
        ///   <c>True</c> if value is found, otherwise <c>false</c>.
        /// </returns>
        protected bool GetSingleRuleValue<TParameter>(JalderiaPolicyRuleType ruleType, out TParameter parameter)
        {
            lock (this.syncRoot)
            {
                PolicyRule item = this.Rules.FirstOrDefault(rule1 => rule1.RuleType == ruleType);
                // A rule whose parameters are null or of another type counts as not found, and the
                // out value falls back to default(TParameter).
                if (item != null && item.Parameters is TParameter)
                {
                    parameter = (TParameter)item.Parameters;
                    return true;
                }
                
                parameter = default(TParameter);
                return false;
            }
        }

        /// <summary>
        /// Sets the value of rule parameter based on the single occurrence of the rule in the policy.
        /// </summary>
        /// <typeparam name="TParameter">The type of the parameter.</typeparam>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="ruleParameter">The rule parameter.</param>
        protected void SetSingleRuleValue<TParameter>(JalderiaPolicyRuleType ruleType, TParameter ruleParameter)
        {
            lock (this.syncRoot)
            {
                // search for rule by rule type
                PolicyRule item = this.Rules.FirstOrDefault(rule1 => rule1.RuleType == ruleType);
                
                // create/delete rule item if needed
                if (ruleParameter == null)
                {
                    if (item != null)
                    {
                        this.Rules.Remove(item);
                    }
                }
                else
                {
                    if (item == null)
                    {
                        // A new rule takes the policy's current name; later renames do not reach
                        // rules that already exist.
                        item = new PolicyRule(this.Infrastructure, ruleType) { Name = this.Name };
                        this.Rules.Add(item);
                    }

                    item.Parameters = ruleParameter;
                }
            }
        }

        /// <summary>
        /// Returns true for an empty sequence. It stops querying once a rule is missing, because
        /// &amp;&amp; short-circuits.
        /// </summary>
        protected bool GetAllRulesExistence(params JalderiaPolicyRuleType[] ruleTypes)
        {
            bool result = true;
            foreach (var ruleType in ruleTypes)
            {
                result = result && this.GetRuleExistence(ruleType);
            }

            return result;
        }

        /// <summary>
        /// Determines whether the given rule has single occurrence in the policy.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <returns>
        ///   <c>True</c> if rule is found, otherwise <c>false</c>.
        /// </returns>
        protected bool GetRuleExistence(JalderiaPolicyRuleType ruleType)
        {
            lock (this.syncRoot)
            {
                // This only tests whether at least one rule of the type exists; duplicates are not
                // detected.
                PolicyRule item = this.Rules.FirstOrDefault(rule1 => rule1.RuleType == ruleType);
                return item != null;
            }
        }

        /// <summary>
        /// Ensures presence or absence of the single occurrence of the rule in the policy.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="exist">Flag of rule existence.</param>
        protected void SetRuleExistence(JalderiaPolicyRuleType ruleType, bool exist)
        {
            lock (this.syncRoot)
            {
                // search for rule by name and if need delete rule item
                PolicyRule item = this.Rules.FirstOrDefault(rule1 => rule1.RuleType == ruleType);
                if (exist)
                {
                    if (item == null)
                    {
                        item = new PolicyRule(this.Infrastructure, ruleType) { Name = this.Name };
                        this.Rules.Add(item);
                    }
                }
                else
                {
                    if (item != null)
                    {
                        this.Rules.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the rules of given type.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <returns>The parameters of the matching rules.</returns>
        protected IEnumerable<TParameter> GetMultipleRuleRawValues<TParameter>(JalderiaPolicyRuleType ruleType)
        {
            lock (this.syncRoot)
            {
                // The query runs lazily, after the lock is released, so it enumerates the live
                // rules when the caller reads it.
                return this.Rules.Where(rule => rule.RuleType == ruleType && rule.Parameters is TParameter).Select(rule => (TParameter)rule.Parameters);
            }
        }

        /// <summary>
        /// Resets all rule items relating to given rule type and populates filter rules with new values.
        /// </summary>
        /// <param name="ruleType">Type of the rule.</param>
        /// <param name="ruleParameters">The rule parameters.</param>
        /// <param name="addEmptyRule">if set to <c>true</c> empty rule will be added to policy
        /// if supplied sequence of values is <c>null</c>.</param>
        /// <param name="throwIfMoreThenOneRuleOccure">Callers pass false: the rules of the type are
        /// replaced however many there were.</param>
        protected void SetMultipleRuleRawValues<TParameter>(JalderiaPolicyRuleType ruleType, IEnumerable<TParameter> ruleParameters, bool addEmptyRule = false, bool throwIfMoreThenOneRuleOccure = false)
        {
            lock (this.syncRoot)
            {
                // delete all rules
                PolicyRule[] items =
                    this.Rules.Where(rule => rule.RuleType == ruleType).ToArray();
                foreach (PolicyRule item in items)
                {
                    this.Rules.Remove(item);
                }

                // put all new rules
                if (ruleParameters != null)
                {
                    foreach (var parameter in ruleParameters)
                    {
                        // Null entries are skipped and no rule is created for them.
                        if (parameter != null)
                        {
                            PolicyRule rule = new PolicyRule(this.Infrastructure, ruleType) { Name = this.Name, Parameters = parameter };

                            this.Rules.Add(rule);
                        }
                    }
                }

                // add one empty rule if need
                if (addEmptyRule && ruleParameters == null)
                {
                    PolicyRule rule = new PolicyRule(this.Infrastructure, ruleType) { Name = this.Name };
                    this.Rules.Add(rule);
                }
            }
        }

        /// <summary>
        /// By default nothing is forbidden; subclasses override this so that Add and Update refuse
        /// to save rule sets they do not allow.
        /// </summary>
        protected virtual bool HasForbiddenRules(out string errorMessage)
        {
            errorMessage = string.Empty;
            return false;
        }

        private Schedule CreateSchedule(JalderiaSchedulePeriod period)
        {
            switch (period)
            {
                case JalderiaSchedulePeriod.Daily:
                    return new DailySchedule();
                case JalderiaSchedulePeriod.Hourly:
                    return new HourlySchedule();
                case JalderiaSchedulePeriod.Minutely:
                    return new MinuteSchedule();
                case JalderiaSchedulePeriod.Monthly:
                    return new MonthlySchedule();
                case JalderiaSchedulePeriod.Weekly:
                    return new WeeklySchedule();
                case JalderiaSchedulePeriod.Once:
                    return new OnceSchedule();
                default:
                    throw new ArgumentOutOfRangeException("period");
            }
        }
    }
}
