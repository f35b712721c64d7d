/*
 * Checks one presenter property against a regular expression that is kept only as a pattern string
 * and passed to the static Regex.Match on each Validate call. An invalid pattern therefore throws
 * only once validation runs. Equality and hashing use Description alone.
 */
using System.Text.RegularExpressions;
using DorbeVex.Client.Library.MVP.Core;


namespace DorbeVex.Client.Library.MVP.Presenters.Validation
{
    public sealed class RegexValidationRule : ValidationRule
    {
        private readonly string _regex;

        public RegexValidationRule(string propertyName, string description, string regex)
            : base(propertyName, description)
        {
            this._regex = regex;
        }

        public override bool Validate(IPresenter presenter)
        {
            // PropertyName must name a public property on the presenter's runtime type. It is
            // looked up by reflection on every call.
            System.Reflection.PropertyInfo propertyInfo = presenter.GetType().GetProperty(PropertyName);
            object objProp = propertyInfo.GetValue(presenter, null);
            Match match = Regex.Match(objProp == null ? string.Empty : objProp.ToString(), _regex);
            return match.Success;
        }

        /// <summary>
        /// We use Description as some rules will use the same property, we have a unique description for all rules
        /// so we can differentiate between them
        /// </summary>
        private bool IsEqualTo(RegexValidationRule other)
        {
            return (Description == other.Description);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            RegexValidationRule other = obj as RegexValidationRule;
            return (other != null && IsEqualTo(other));
        }

        public override int GetHashCode()
        {
            // Hashing on Description agrees with Equals. Two rules with the same description but
            // different patterns count as equal.
            return (Description != null ? Description.GetHashCode() : 0);
        }
    }
}
