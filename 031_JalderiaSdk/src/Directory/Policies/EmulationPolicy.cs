/*
 * Exposes the emulation settings of a task policy as typed objects that are read from and written
 * back to the policy's rules. Each of the four properties converts its rule on first read and
 * caches the result in a field. Each setter converts the value back, writes the rule and replaces
 * the cache under SynchronizerObject. IsDirty also reports edits made inside the cached objects.
 * Update and Add first push such edits into the rules by assigning each dirty property to itself,
 * then call the base and drop every cache so later reads reload from the stored rules.
 */
using System.Collections.Generic;
using System.Linq;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Simulator;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class EmulationPolicy : Policy
    {
        /// <summary>
        /// Cache for TaskEmulation. Null means it has not been read yet or no rule was found, so
        /// the getter tries the rule again on the next read.
        /// </summary>
        private TaskEmulation taskEmulation;
        /// <summary>
        /// Holds either the deferred LINQ projection built by the getter or whatever sequence the
        /// setter was given.
        /// </summary>
        private IEnumerable<VolumeBackupEmulation> volumeBackupEmulation;
        private TaskRawEmulation taskRestoreRawEmulation;
        private TaskRawEmulation taskBackupRawEmulation;

        /// <summary>
        /// Runs once for the type, before the first instance is created, and registers
        /// EmulationPolicy with InfrastructureObservableObject.
        /// </summary>
        static EmulationPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EmulationPolicy));
        }

        /// <summary>
        /// Creates an empty task policy owned by the emulation component. The internal overload
        /// below then attaches existing policy info.
        /// </summary>
        public EmulationPolicy(Infrastructure infrastructure)
            : base(infrastructure, JalderiaPolicyType.jalderiaPolicyTask, true)
        {
            ComponentId = JalderiaComponentFlag.Emulation;
        }

        internal EmulationPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        [RaisedProperty]
        public TaskEmulation TaskEmulation
        {
            get
            {
                // The null check sits outside the lock, so a cached value is returned without
                // locking. The rule is converted only while the cache is empty.
                if (taskEmulation == null)
                {
                    lock (SynchronizerObject)
                    {
                        JalderiaTaskEmulationRule rule;
                        // When the rule is absent, GetSingleRuleValue returns false, the cache
                        // stays null and the property returns null.
                        if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaTaskEmulationRule, out rule))
                            taskEmulation = TaskEmulation.FromJalderiaTaskEmulationRule(rule, null);
                    }
                }

                return taskEmulation;
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // A null value is written through the generic overload because there is no
                    // object to call ToJalderiaTaskEmulationRule on.
                    if (value == null)
                    {
                        SetSingleRuleValue<TaskEmulation>(JalderiaPolicyRuleType.jalderiaTaskEmulationRule, null);
                    }
                    else
                    {
                        JalderiaTaskEmulationRule rule = value.ToJalderiaTaskEmulationRule();
                        SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaTaskEmulationRule, rule);
                    }

                    // The cache keeps the caller's object itself, so later edits to it show up
                    // through IsDirty and are written on Update or Add.
                    taskEmulation = value;
                }

                // Raised after the lock is released, so handlers run without holding
                // SynchronizerObject.
                NotifyPropertyChanged(@"TaskEmulation");
            }
        }

        [RaisedProperty]
        public TaskRawEmulation TaskRestoreRawEmulation
        {
            get
            {
                if (taskRestoreRawEmulation == null)
                {
                    lock (SynchronizerObject)
                    {
                        JalderiaRawEmulationRule rule;
                        // The restore and backup raw emulations share the TaskRawEmulation type
                        // and its conversion. They differ only in the rule type they read and
                        // write.
                        if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaRestoreEmulationRule, out rule))
                            taskRestoreRawEmulation = TaskRawEmulation.FromJalderiaRawEmulationRule(rule);
                    }
                }

                return taskRestoreRawEmulation;
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                    {
                        SetSingleRuleValue<TaskRawEmulation>(JalderiaPolicyRuleType.jalderiaRestoreEmulationRule, null);
                    }
                    else
                    {
                        JalderiaRawEmulationRule rule = value.ToJalderiaRawEmulationRule();
                        SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaRestoreEmulationRule, rule);
                    }

                    taskRestoreRawEmulation = value;
                }

                NotifyPropertyChanged(@"TaskRestoreRawEmulation");
            }
        }

        [RaisedProperty]
        public IEnumerable<VolumeBackupEmulation> VolumeBackupEmulation
        {
            get
            {
                if (volumeBackupEmulation == null)
                {
                    lock (SynchronizerObject)
                    {
                        // Every stored JalderiaVolumeBackupEmulationParam value is read, and each
                        // one becomes one VolumeBackupEmulation.
                        var param =
                            GetMultipleRuleRawValues<JalderiaVolumeBackupEmulationParam>(
                                JalderiaPolicyRuleType.jalderiaVolumeBackupEmulationRule);
                        // Select is deferred, so the conversion runs each time the cached sequence
                        // is enumerated, not at this point.
                        volumeBackupEmulation = param.Select(Jalderia.Sdk.Directory.Policies.VolumeBackupEmulation.FromJalderiaVolumeBackupEmulation);
                    }
                }

                return volumeBackupEmulation;
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                    {
                        // A null sequence is handed over unprojected because Select on null throws
                        // ArgumentNullException.
                        SetMultipleRuleRawValues<VolumeBackupEmulation>(JalderiaPolicyRuleType.jalderiaVolumeBackupEmulationRule, value, false);
                    }
                    else
                    {
                        // Each item is converted with ToJalderiaTaskEmulationRule into the raw
                        // param type that this rule stores.
                        SetMultipleRuleRawValues<JalderiaVolumeBackupEmulationParam>(JalderiaPolicyRuleType.jalderiaVolumeBackupEmulationRule,
                                                                                value.Select(
                                                                                    v =>
                                                                                    v.ToJalderiaTaskEmulationRule()), false);
                    }

                    volumeBackupEmulation = value;
                }
                NotifyPropertyChanged(@"VolumeBackupEmulation");
            }
        }

        [RaisedProperty]
        public TaskRawEmulation TaskBackupRawEmulation
        {
            get
            {
                if (taskBackupRawEmulation == null)
                {
                    lock (SynchronizerObject)
                    {
                        JalderiaRawEmulationRule rule;
                        if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupEmulationRule, out rule))
                            taskBackupRawEmulation = TaskRawEmulation.FromJalderiaRawEmulationRule(rule);
                    }
                }

                return taskBackupRawEmulation;
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                    {
                        SetSingleRuleValue<TaskRawEmulation>(JalderiaPolicyRuleType.jalderiaBackupEmulationRule, null);
                    }
                    else
                    {
                        JalderiaRawEmulationRule rule = value.ToJalderiaRawEmulationRule();
                        SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaBackupEmulationRule, rule);
                    }

                    taskBackupRawEmulation = value;
                }

                NotifyPropertyChanged(@"TaskBackupRawEmulation");
            }
        }

        public override bool IsDirty
        {
            get
            {
                // The policy counts as dirty when the base flag is set or any emulation object
                // reports its own edits. Reading these properties here can load them from the
                // rules.
                return base.IsDirty ||
                    (TaskEmulation != null && TaskEmulation.IsDirty) ||
                    (TaskRestoreRawEmulation != null && TaskRestoreRawEmulation.IsDirty) ||
                    (TaskBackupRawEmulation != null && TaskBackupRawEmulation.IsDirty) ||
                    (VolumeBackupEmulation != null && VolumeBackupEmulation.Any(emulation => emulation.IsDirty));
            }

            // Setting this only touches the base flag and leaves the child objects' flags alone.
            protected set
            {
                base.IsDirty = value;
            }
        }

        /// <summary>
        /// Clearing the caches after the base refresh makes the next read of each property rebuild
        /// it from the refreshed rules.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            taskEmulation = null;
            taskRestoreRawEmulation = null;
            taskBackupRawEmulation = null;
            volumeBackupEmulation = null;
        }

        public override bool Update()
        {
            // Assigning a dirty object back to its property runs the setter, which converts it
            // into the rule. This must happen before base.Update so the saved rules carry the
            // edits.
            if (TaskEmulation != null && TaskEmulation.IsDirty)
                TaskEmulation = TaskEmulation;

            if (TaskRestoreRawEmulation != null && TaskRestoreRawEmulation.IsDirty)
                TaskRestoreRawEmulation = TaskRestoreRawEmulation;

            if (TaskBackupRawEmulation != null && TaskBackupRawEmulation.IsDirty)
                TaskBackupRawEmulation = TaskBackupRawEmulation;

            if (VolumeBackupEmulation != null && VolumeBackupEmulation.Any(emulation => emulation.IsDirty))
                VolumeBackupEmulation = VolumeBackupEmulation;

            // The caches are cleared only when the base update succeeds. On failure the edited
            // objects stay cached and can be saved again.
            if (base.Update())
            {
                taskEmulation = null;
                taskRestoreRawEmulation = null;
                taskBackupRawEmulation = null;
                volumeBackupEmulation = null;
                return true;
            }

            return false;
        }

        internal override void Add()
        {
            // This is the same flush of dirty objects into the rules as in Update, and it must
            // happen before base.Add stores the policy.
            if (TaskEmulation != null && TaskEmulation.IsDirty)
                TaskEmulation = TaskEmulation;

            if (TaskRestoreRawEmulation != null && TaskRestoreRawEmulation.IsDirty)
                TaskRestoreRawEmulation = TaskRestoreRawEmulation;

            if (TaskBackupRawEmulation != null && TaskBackupRawEmulation.IsDirty)
                TaskBackupRawEmulation = TaskBackupRawEmulation;

            if (VolumeBackupEmulation != null && VolumeBackupEmulation.Any(emulation => emulation.IsDirty))
                VolumeBackupEmulation = VolumeBackupEmulation;

            base.Add();
            // Unlike Update, the caches are cleared whenever base.Add returns.
            taskEmulation = null;
            taskRestoreRawEmulation = null;
            taskBackupRawEmulation = null;
            volumeBackupEmulation = null;
        }
    }
}
