/*
 * Wraps an ESX agent configuration policy and exposes its snapshot-creation attempt count as an
 * int held in a single policy rule. Reads and writes happen under LockObject. A write marks the
 * policy dirty and notifies listeners after the lock is released.
 */
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies {
    internal sealed class EsxAgentConfigurationPolicy : Policy {
        static EsxAgentConfigurationPolicy() {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EsxAgentConfigurationPolicy));
        }

        internal EsxAgentConfigurationPolicy(Infrastructure infrastructure)
            :
            base(
                infrastructure,
                JalderiaPolicyType.EsxAgentConfiguration,
                true)
        {
        }

        /// <summary>
        /// Runs the infrastructure-only constructor first, then sets PolicyInfo to the supplied
        /// one.
        /// </summary>
        internal EsxAgentConfigurationPolicy(
                Infrastructure infrastructure,
                JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        [RaisedProperty]
        internal int CreateSnapshotAttempts {
            get {
                lock (LockObject) {
                    int val;

                    GetSingleRuleValue(
                            JalderiaPolicyRuleType.CreateSnapshotAttempts, out val);

                    return val;
                }
            }

            set {
                lock (LockObject) {
                    // The int goes into the rule as given, and nothing here checks its range, so
                    // zero or a negative count is stored unchanged.
                    SetSingleRuleValue(
                            JalderiaPolicyRuleType.CreateSnapshotAttempts,
                            value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("CreateSnapshotAttempts");
            }
        }

    }
}
