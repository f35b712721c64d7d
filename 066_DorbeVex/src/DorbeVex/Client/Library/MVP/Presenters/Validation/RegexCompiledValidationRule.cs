/*
 * Checks one presenter property against a regular expression that is built once with
 * RegexOptions.Compiled when the rule is made, then reused on every Validate call. Two rules of
 * this type count as equal when their descriptions match.
 */
using System.Text.RegularExpressions;
using DorbeVex.Client.Library.MVP.Core;


namespace DorbeVex.Client.Library.MVP.Presenters.Validation
{
    public sealed class RegexCompiledValidationRule : ValidationRule
    {
        private readonly Regex _regex;

        public RegexCompiledValidationRule(string propertyName, string description, string regex)
            : base(propertyName, description)
        {
            // An invalid pattern throws here, when the rule is built, rather than later during
            // validation.
            _regex = new Regex(regex, RegexOptions.Compiled);
        }

        public override bool Validate(IPresenter presenter)
        {
            System.Reflection.PropertyInfo propertyInfo = presenter.GetType().GetProperty(PropertyName);
            object objProp = propertyInfo.GetValue(presenter, null);
            // Match is not anchored, so the pattern \d succeeds on "a1". A null property value is
            // tested as an empty string.
            Match match = _regex.Match(objProp == null ? string.Empty : objProp.ToString());
            return match.Success;
        }

        private bool IsEqualTo(RegexCompiledValidationRule other)
        {
            return (Description == other.Description);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            RegexCompiledValidationRule other = obj as RegexCompiledValidationRule;
            return (other != null && IsEqualTo(other));
        }

        public override int GetHashCode()
        {
            return (Description != null ? Description.GetHashCode() : 0);
        }
    }
}
