/*
 * Keeps an ordered list of wizard steps on top of CollectionBase. The indexer and the Add,
 * IndexOf, Insert, Remove and Contains methods all forward to the inner List. The On* overrides
 * are the hooks CollectionBase calls before each change, and they throw ArgumentException for any
 * non-null value that is not a BaseWizardStep. Null values pass every check, so callers reading
 * through the indexer can get null back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards
{
    public class BaseWizardStepCollection : System.Collections.CollectionBase
    {
        public BaseWizardStepCollection()
        {
        }

        /// <summary>
        /// Casts the stored object back to BaseWizardStep. An index outside 0..Count-1 throws from
        /// the inner list.
        /// </summary>
        public BaseWizardStep this[int index]
        {
            get
            {
                return (BaseWizardStep)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Returns the zero-based position the step was appended at, e.g. 0 for the first step.
        /// </summary>
        public int Add(BaseWizardStep value)
        {
            return List.Add(value);
        }

        public int IndexOf(BaseWizardStep value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, BaseWizardStep value)
        {
            List.Insert(index, value);
        }

        public void Remove(BaseWizardStep value)
        {
            List.Remove(value);
        }

        public bool Contains(BaseWizardStep value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Runs before an insert reaches the inner list, so a throw here leaves the collection
        /// unchanged.
        /// </summary>
        protected override void OnInsert(int index, Object value)
        {
            if (value != null && !(value is BaseWizardStep))
            {
                throw new ArgumentException(
                    "The value must be of type WizardStep.",
                    "value");
            }
        }

        protected override void OnRemove(int index, Object value)
        {
            if (value != null && !(value is BaseWizardStep))
            {
                throw new ArgumentException(
                    "The value must be of type WizardStep.",
                    "value");
            }
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (newValue != null && !(newValue is BaseWizardStep))
            {
                throw new ArgumentException(
                    "The value must be of type WizardStep.",
                    "newValue");
            }
        }        

        /// <summary>
        /// Overriding OnValidate replaces the base check, which throws for null, so null entries
        /// are accepted here.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value != null && !(value is BaseWizardStep))
            {
                throw new ArgumentException(
                    "The value must be of type WizardStep.");
            }
        }
    }
}
