/*
 * Defines the ESX test-failover policy, an EsxVirtualizationPolicy fixed to the TestFailover
 * command. It adds a network-disable flag, a machine name and a name suffix, all stored as policy
 * rules. Each accessor works under LockObject, and each setter marks the policy dirty before
 * notifying listeners outside the lock.
 */
using Jalderia.Sdk.Messaging;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies {
    internal sealed class EsxTestFailoverPolicy : EsxVirtualizationPolicy
    {
        static EsxTestFailoverPolicy() {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EsxTestFailoverPolicy));
        }

        public EsxTestFailoverPolicy(Infrastructure infrastructure)
            :
            base(
                infrastructure,
                VirtualizationCommands.TestFailover)
        {
        }

        [RaisedProperty]
        public bool DisableNetwork {
            get {
                lock (LockObject) {
                    // Backed by rule presence rather than a stored value: the getter reports
                    // whether a DisableNetwork rule exists, and the setter maps true and false
                    // onto that existence through SetRuleExistence.
                    return GetRuleExistence(JalderiaPolicyRuleType.DisableNetwork);
                }
            }

            set {
                lock (LockObject) {
                    SetRuleExistence(
                        JalderiaPolicyRuleType.DisableNetwork, value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("DisableNetwork");
            }
        }

        [RaisedProperty]
        public string VirtualMachineName {
            get {
                lock (LockObject) {
                    string val;

                    GetSingleRuleValue(
                        JalderiaPolicyRuleType.VirtualMachineResourceName, out val);

                    return val;
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.VirtualMachineResourceName, value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("VirtualMachineName");
            }
        }

        [RaisedProperty]
        public string VirtualMachineNameSuffix {
            get {
                lock (LockObject) {
                    string val;

                    // The suffix is kept in its own VirtualMachineNameSuffix rule, separate from
                    // the VirtualMachineResourceName rule that holds the machine name, so either
                    // can be set without touching the other.
                    GetSingleRuleValue(
                        JalderiaPolicyRuleType.VirtualMachineNameSuffix, out val);

                    return val;
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.VirtualMachineNameSuffix, value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("VirtualMachineNameSuffix");
            }
        }
    }
}
