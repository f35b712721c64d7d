using System;
using DorbeVex.Client.Library.MVP.Core;


namespace DorbeVex.Client.Library.MVP.Presenters.Validation
{
    /// <summary>
    /// Delegates the whole check to a handler, for rules that a pattern cannot express.
    /// </summary>
    public sealed class RelayValidationRule : ValidationRule
    {
        #region ValidationHandler

        private readonly ValidationHandler _validator;

        #endregion

        #region c'tor

        public RelayValidationRule(string propertyName, string description, ValidationHandler validator)
            : base(propertyName, description)
        {
            // Checked here so that Validate never meets a null handler.
            Guard.AgainstNull(validator, "validator");
            _validator = validator;
        }

        #endregion

        #region Validate

        /// <summary>
        /// The presenter argument is not used; the handler must reach whatever state it checks by
        /// itself.
        /// </summary>
        public override bool Validate(IPresenter presenter)
        {
            return _validator.Invoke();
        }

        #endregion

        #region IsEqualTo

        /// <summary>
        /// We use Description as some rules will use the same property, we have a unique description for all rules
        /// so we can differentiate between them
        /// </summary>
        private bool IsEqualTo(RelayValidationRule other)
        {
            return (Description == other.Description);
        }

        #endregion

        #region Equals

        /// <summary>
        /// We use Description as some rules will use the same property, we have a unique description for all rules
        /// so we can differentiate between them
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            RelayValidationRule other = obj as RelayValidationRule;
            return (other != null && IsEqualTo(other));
        }

        #endregion

        #region GetHashCode

        public override int GetHashCode()
        {
            // Based on Description alone, so it stays consistent with Equals.
            return (Description != null ? Description.GetHashCode() : 0);
        }

        #endregion
    }
}
