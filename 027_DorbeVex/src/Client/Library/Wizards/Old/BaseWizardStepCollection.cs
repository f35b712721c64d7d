/*
 * Keeps an ordered list of BaseWizardStep objects on top of CollectionBase. The typed members all
 * go through List, so CollectionBase runs the On* hooks on every add, insert, set and remove.
 * Those hooks reject any non-null value that is not a BaseWizardStep with ArgumentException.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    using System;
    using System.Collections;

    public class BaseWizardStepCollection : CollectionBase
    {
        public BaseWizardStep this[int index] {
            get
            {
                // An out-of-range index throws from the underlying list, and a stored null comes
                // back as null.
                return (BaseWizardStep)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public int Add(BaseWizardStep value)
        {
            // Returns the zero-based position of the new step, which equals the Count before the
            // add.
            return this.List.Add(value);
        }

        public int IndexOf(BaseWizardStep value)
        {
            return this.List.IndexOf(value);
        }

        public void Insert(int index, BaseWizardStep value)
        {
            this.List.Insert(index, value);
        }

        public void Remove(BaseWizardStep value)
        {
            // If the step is not in the list, CollectionBase throws ArgumentException instead of
            // ignoring the call.
            this.List.Remove(value);
        }

        public bool Contains(BaseWizardStep value)
        {
            return this.List.Contains(value);
        }

        protected override void OnInsert(int index, object value)
        {
            if ((value != null) && !(value is BaseWizardStep)) {
                throw new ArgumentException("value must be of type BaseWizardStep.", "value");
            }
        }

        protected override void OnRemove(int index, object value)
        {
            if ((value != null) && !(value is BaseWizardStep)) {
                throw new ArgumentException("value must be of type BaseWizardStep.", "value");
            }
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if ((newValue != null) && !(newValue is BaseWizardStep)) {
                throw new ArgumentException("newValue must be of type BaseWizardStep.", "newValue");
            }
        }

        protected override void OnValidate(object value)
        {
            // Null passes this check, and the base OnValidate that rejects null is not called, so
            // null entries are allowed.
            if ((value != null) && !(value is BaseWizardStep)) {
                throw new ArgumentException("value must be of type BaseWizardStep.");
            }
        }
    }
}
