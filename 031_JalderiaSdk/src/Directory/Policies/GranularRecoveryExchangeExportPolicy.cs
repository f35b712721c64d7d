/*
 * Models a granular-recovery Exchange export policy for the GRU component, holding a list of
 * meta-item selections and an export path in policy rules. Selections are stored in their raw
 * messaging form and wrapped as MetaItemSelection<GranularRecoveryMetaItemFields> on read. Setters
 * mark the policy dirty and raise a change notification after the locked section.
 */
using System.Linq;
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Policies {
    public sealed class GranularRecoveryExchangeExportPolicy : Policy {
        public GranularRecoveryExchangeExportPolicy(Infrastructure infrastructure)
            :
            base(
                infrastructure,
                JalderiaPolicyType.GranularRecoveryExchangeExport,
                true)
        {
            ComponentId = JalderiaComponentFlag.GRU;
        }

        [RaisedProperty]
        public IEnumerable<MetaItemSelection<GranularRecoveryMetaItemFields>> MetaItemSelection {
            get {
                lock (LockObject) {
                    // The Select is lazy, so the wrappers are created each time the result is
                    // enumerated, after this lock has already been released. A null raw list
                    // yields null rather than an empty sequence.
                    var selection = GetMultipleRuleRawValues<Base.MetaItemSelection>(
                        JalderiaPolicyRuleType.GranularRecoveryMetaItemSelection);

                    return selection == null ? null :
                        selection
                            .Select(s => new MetaItemSelection<GranularRecoveryMetaItemFields>(s));
                }
            }

            set {
                lock (LockObject) {
                    if (value == null) {
                        // The type argument is spelled out because a bare null gives the compiler
                        // nothing to infer it from.
                        SetMultipleRuleRawValues<MetaItemSelection<GranularRecoveryMetaItemFields>>(
                            JalderiaPolicyRuleType.GranularRecoveryMetaItemSelection, null, 
                            true);
                    } else {    
                        // Each wrapper is unwrapped to its JalderiaMetaItemSelection, the raw form
                        // that the getter reads back.
                        SetMultipleRuleRawValues(
                            JalderiaPolicyRuleType.GranularRecoveryMetaItemSelection,
                            value.Select(v => v.JalderiaMetaItemSelection),
                            true);
                    }

                    IsDirty = true;
                }

                NotifyPropertyChanged("MetaItemSelection");
            }
        }

        [RaisedProperty]
        public string ExportPath {
            get {
                string val;
                // Unlike the other properties, this getter takes no lock.
                GetSingleRuleValue(JalderiaPolicyRuleType.GranularRecoveryExportPath, out val);
                return val;
            }

            set {
                // This setter sets IsDirty.
                lock (LockObject) {
                    SetSingleRuleValue(JalderiaPolicyRuleType.GranularRecoveryExportPath, value);
                    IsDirty = true;
                }
                NotifyPropertyChanged("ExportPath");
            }
        }

    }
}
