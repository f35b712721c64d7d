/*
 * Stores task parameters in a Hashtable keyed by JalderiaPolicyTaskParameterType and exposes typed
 * views of three of those entries. Every read and write locks Latch, so one instance can be shared
 * across threads. The public constructor makes an empty, writable instance. The internal
 * constructor copies an existing table and marks the result read-only, so every setter then
 * throws. Parameters hands back a copy of the table, which lets the assembly pass the values on
 * without exposing the live table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using Jalderia.Base.Tracing;
using TestParams = Jalderia.Base.Storage.TestParams;

namespace Jalderia.Sdk.Tasks
{
    public class TaskParams
    {
        /// <summary>
        /// Protected so that derived classes can take the same lock around their own access to the
        /// table.
        /// </summary>
        protected readonly object Latch = new object();
        /// <summary>
        /// Fixed at construction: false for the public constructor and true for the internal
        /// copying one.
        /// </summary>
        private readonly bool isReadOnly;
        private readonly Hashtable parameters;

        public TaskParams()
        {
            parameters = new Hashtable();
            isReadOnly = false;
        }

        /// <summary>
        /// Clones the given table so that later changes to the caller's table do not show up here;
        /// the clone is shallow, so stored values are still shared. A null table yields an empty
        /// one. In either case the instance becomes read-only.
        /// </summary>
        internal TaskParams(Hashtable parameters)
        {
            if (parameters != null)
                this.parameters = (Hashtable)parameters.Clone();
            else
                this.parameters = new Hashtable();

            isReadOnly = true;
        }

        /// <summary>
        /// Maps the BackupType entry to a bool. Full gives true and any other BackupType gives
        /// false. A missing key, or a value of some other type, gives null.
        /// </summary>
        public bool? FullBackup
        {
            get
            {
                bool? result;

                lock (Latch)
                {
                    result = null;
                    if (parameters.ContainsKey(JalderiaPolicyTaskParameterType.BackupType))
                    {
                        object value = parameters[JalderiaPolicyTaskParameterType.BackupType];
                        // The type check keeps a foreign value stored under this key from throwing
                        // on the cast; such a value reads as null instead.
                        if (value is BackupType)
                        {
                            result = ((BackupType)value == BackupType.Full);
                        }
                    }
                }

                return result;
            }
            set
            {
                // Checked before the lock is taken, because isReadOnly never changes after
                // construction.
                ThrowIfReadOnly();

                lock (Latch)
                {
                    // Round trip: setting true stores BackupType.Full and reads back true, setting
                    // false stores Incremental and reads back false, and setting null removes the
                    // key and reads back null.
                    if (value == null)
                        parameters.Remove(JalderiaPolicyTaskParameterType.BackupType);
                    else
                        parameters[JalderiaPolicyTaskParameterType.BackupType] = value.Value ? BackupType.Full : BackupType.Incremental;
                }
            }
        }

        /// <summary>
        /// This view has no setter, so the value can only arrive through the table given to the
        /// internal constructor. A missing key, or a value that fails the type check, gives null.
        /// </summary>
        public PolicyValidationLevel? ValidationLevel
        {
            get
            {
                PolicyValidationLevel? result;

                lock (Latch)
                {
                    result = null;

                    if (parameters.ContainsKey(JalderiaPolicyTaskParameterType.ValidationType))
                    {
                        object value = parameters[JalderiaPolicyTaskParameterType.ValidationType];
                        if (value is JalderiaPolicyValidationLevel)
                        {
                            result = (PolicyValidationLevel)value;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the stored sequence object itself, not a copy.
        /// </summary>
        public IEnumerable<TestParams.TestAction> TestAction
        {
            get
            {
                IEnumerable<TestParams.TestAction> result;

                lock (Latch)
                {
                    result = null;

                    if (parameters.ContainsKey(JalderiaPolicyTaskParameterType.ActionTable))
                    {
                        object value = parameters[JalderiaPolicyTaskParameterType.ActionTable];
                        if (value is IEnumerable<TestParams.TestAction>)
                            result = (IEnumerable<TestParams.TestAction>)value;
                    }
                }

                return result;
            }
            set
            {
                ThrowIfReadOnly();

                lock (Latch)
                {
                    // A null value removes the entry rather than storing null, so that the
                    // getter's ContainsKey check agrees with a cleared value.
                    if (value == null)

                        parameters.Remove(JalderiaPolicyTaskParameterType.ActionTable);
                    else
                        parameters[JalderiaPolicyTaskParameterType.ActionTable] = value;
                }
            }
        }

        /// <summary>
        /// Clones the table under the lock, so the caller gets a consistent snapshot it can change
        /// without touching this instance.
        /// </summary>
        internal Hashtable Parameters
        {
            get
            {
                Hashtable result;
                lock (Latch)
                    result = (Hashtable)parameters.Clone();

                return result;
            }
        }

        /// <summary>
        /// Shared guard for every setter; it throws only for instances built by the internal
        /// constructor.
        /// </summary>
        private void ThrowIfReadOnly()
        {
            if (isReadOnly)
                throw new InvalidOperationException("the object is read-only and cannot be changed");
        }
    }
}
