/*
 * Base type for rules that judge one presenter property. It holds the property name and a
 * description, and the constructor requires both to be non-empty. Subclasses supply Validate.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;


namespace DorbeVex.Client.Library.MVP.Presenters.Validation
{

    public abstract class ValidationRule
    {
        private readonly string _description;
        private string _propertyName;
        private bool _ignore;

        public abstract bool Validate(IPresenter presenter);

        protected ValidationRule(string propertyName, string description)
        {
            Guard.AgainstNullOrEmpty(propertyName, "propertyName");
            Guard.AgainstNullOrEmpty(description, "description");
            _propertyName = propertyName;
            _description = description;
            _ignore = true;
        }

        public string Description
        {
            get { return _description; }
        }

        public string PropertyName
        {
            get { return _propertyName; }
            set
            {
                // Null and empty names are both rejected, each with ArgumentNullException.
                if (String.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                _propertyName = value;
            }
        }

        /// <summary>
        /// Ignore starts as true for every new rule.
        /// </summary>
        public bool Ignore
        {
            get { return _ignore; }
            set { _ignore = value; }
        }

        /// <summary>
        /// The description also serves as the rule's display text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }
}
