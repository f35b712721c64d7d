/*
 * Exposes a database maintenance policy's duration settings as TimeSpan properties, each backed by
 * a single-value policy rule that holds whole milliseconds. Every getter and setter works under
 * LockObject. Each setter writes its rule, marks the policy dirty, and raises the change
 * notification only after the lock is released. Instances are built either empty or from an
 * existing JalderiaPolicyInfo.
 */
using System;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies {
    internal sealed class DataBaseMaintenancePolicy : Policy {
        /// <summary>
        /// Runs once before the type is first used and registers it with
        /// InfrastructureObservableObject, so the properties tagged [RaisedProperty] below are
        /// known for this type.
        /// </summary>
        static DataBaseMaintenancePolicy() {
            InfrastructureObservableObject.AddRaisedProperties(typeof(DataBaseMaintenancePolicy));
        }

        internal DataBaseMaintenancePolicy(Infrastructure infrastructure)
            :
                base (
                    infrastructure,
                    JalderiaPolicyType.DataBaseMaintenance,
                    true)
        {
        }

        /// <summary>
        /// Chains to the infrastructure-only constructor first, so the base Policy is set up with
        /// the DataBaseMaintenance type before the supplied PolicyInfo is assigned.
        /// </summary>
        internal DataBaseMaintenancePolicy(
                Infrastructure infrastructure,
                JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        [RaisedProperty]
        internal TimeSpan RetentionInterval {
            get {
                lock (LockObject) {
                    long milliseconds;

                    GetSingleRuleValue(
                        JalderiaPolicyRuleType.EventsSuccessRetentionInterval,
                        out milliseconds);

                    // The call always assigns the out variable, and the milliseconds are turned
                    // into a TimeSpan; for example, a stored 86400000 reads back as one day.
                    return TimeSpan.FromMilliseconds(milliseconds);
                }
            }

            set {
                lock (LockObject) {
                    // The cast truncates fractional milliseconds toward zero, so a value of 1.9 ms
                    // is stored as 1 and reads back as 1 ms.
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.EventsSuccessRetentionInterval,
                        (long) value.TotalMilliseconds);

                    IsDirty = true;
                }

                NotifyPropertyChanged("RetentionInterval");
            }
        }

        [RaisedProperty]
        internal TimeSpan MaxTaskLifetime {
            get {
                lock (LockObject) {
                    long milliseconds;

                    GetSingleRuleValue(
                        JalderiaPolicyRuleType.MaxTaskLifetime,
                        out milliseconds);

                    return TimeSpan.FromMilliseconds(milliseconds);
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.MaxTaskLifetime,
                        (long) value.TotalMilliseconds);

                    IsDirty = true;
                }

                NotifyPropertyChanged("MaxTaskLifetime");
            }
        }

        [RaisedProperty]
        internal TimeSpan MaxTaskArchiveLifetime {
            get {
                lock (LockObject) {
                    long milliseconds;

                    GetSingleRuleValue(
                        JalderiaPolicyRuleType.EventArchiveRetentionInterval,
                        out milliseconds);

                    return TimeSpan.FromMilliseconds(milliseconds);
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.EventArchiveRetentionInterval,
                        (long) value.TotalMilliseconds);

                    IsDirty = true;
                }

                NotifyPropertyChanged("MaxTaskArchiveLifetime");
            }
        }
    }
}
