/*
 * Defines the ESX detach-session policy, an EsxVirtualizationPolicy fixed to the Detach command.
 * It adds virtual network names, a network-disable flag and a machine name, each kept in policy
 * rules. Values are read and written under LockObject, and setters mark the policy dirty and raise
 * the change notification outside the lock.
 */
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies {
    internal sealed class EsxDetachSessionPolicy : EsxVirtualizationPolicy {
        static EsxDetachSessionPolicy() {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EsxDetachSessionPolicy));
        }

        public EsxDetachSessionPolicy(Infrastructure infrastructure)
            :
            base(
                infrastructure,
                VirtualizationCommands.Detach)
        {
        }

        [RaisedProperty]
        internal IEnumerable<string> EsxVirtualNetworks {
            get {
                lock (LockObject) {
                    // The rule is read as a string array, and that array is returned directly as
                    // the IEnumerable result.
                    string[] virtualNetworks;
                    GetSingleRuleValue(JalderiaPolicyRuleType.VmNetworkResourceNames,
                                            out virtualNetworks);
                    return virtualNetworks;
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(
                        JalderiaPolicyRuleType.VmNetworkResourceNames, value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("EsxVirtualNetworks");
            }
        }
        [RaisedProperty]
        internal bool DisableNetwork {
            get {
                lock (LockObject) {
                    // The flag is not stored as a value; it reports whether a DisableNetwork rule
                    // exists, and the setter maps true and false onto that existence through
                    // SetRuleExistence.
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
        internal string VirtalMachineName {
            get {
                lock (LockObject) {
                    string val;

                    GetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineResourceName, out val);

                    return val;
                }
            }
            set {
                lock (LockObject) {
                    SetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineResourceName, value);

                    IsDirty = true;
                }

                NotifyPropertyChanged("VirtalMachineName");
            }
        }

    }
}
