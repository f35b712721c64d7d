/*
 * Shared base for virtualization policies, storing a component flag, a fixed command and a target
 * backup session. The session is kept as three id rules and resolved on read by walking
 * Infrastructure.Storages, then the matching storage's catalogs, then that catalog's sessions.
 * Accessors lock LockObject, and the public setter marks the policy dirty and notifies outside the
 * lock.
 */
using System;
using Jalderia.Common;
using Jalderia.Sdk.Storages;
using Jalderia.Sdk.Messaging;
using System.Linq;

namespace Jalderia.Sdk.Directory.Policies {
    internal  abstract class VirtualizationPolicy : Policy {
        internal VirtualizationPolicy(
            Infrastructure infrastructure,
            JalderiaComponentFlag component,
            VirtualizationCommands command)
            :
            base(
                infrastructure,
                JalderiaPolicyType.Virtualization,
                true)
        {
            // ComponentId is set after the base constructor runs. Assigning Command goes through
            // its private setter, which writes the VirtualizationCommand rule and sets IsDirty, so
            // a newly built policy is already marked dirty.
            ComponentId = component;
            Command = command;
        }

        [RaisedProperty]
        public Session Session {
            get {
                lock (LockObject) {
                    Guid storageId, catalogId, sessionId;

                    // If any of the three id lookups returns false, the result is null. With all
                    // three present, a First call throws InvalidOperationException when its id has
                    // no match in the current infrastructure.
                    return
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.StorageId, out storageId) &&
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.CatalogId, out catalogId) &&
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.SessionId, out sessionId) ?
                            Infrastructure.Storages
                                .First(s => s.Id == storageId).Catalogs
                                    .First(c => c.Id == catalogId).Sessions
                                        .First(s => s.Id == sessionId) :
                            null;
                }
            }

            set {
                lock (LockObject) {
                    if (value != null) {
                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.StorageId,
                            value.Catalog.Storage.Id);

                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.CatalogId,
                            value.Catalog.Id);

                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.SessionId,
                            value.Id);
                    } else {
                        // Null clears all three id rules; the <object> type argument lets the
                        // compiler accept a bare null.
                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.StorageId,
                            null);

                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.CatalogId,
                            null);

                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.SessionId,
                            null);
                    }

                    IsDirty = true;
                }

                NotifyPropertyChanged("Session");
            }
        }

        [RaisedProperty]
        internal VirtualizationCommands Command {
            get {
                lock (LockObject) {
                    VirtualizationCommands val;
                    GetSingleRuleValue(JalderiaPolicyRuleType.VirtualizationCommand, out val);
                    return val;
                }
            }

            // Private and used only by the constructor; unlike the other setters it raises no
            // change notification.
            private set {
                lock (LockObject) {
                    SetSingleRuleValue(JalderiaPolicyRuleType.VirtualizationCommand, value);
                    IsDirty = true;
                }
            }
        }
    }
}
