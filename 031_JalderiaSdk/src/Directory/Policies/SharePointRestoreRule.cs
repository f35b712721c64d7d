/*
 * Holds the parameters of a SharePoint restore in a JalderiaSharePointRestoreRule, which whichever
 * constructor runs creates.
 */
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Wraps a JalderiaSharePointRestoreRule; every property reads and writes the wrapped rule
    /// directly, with no validation.
    /// </summary>
    public sealed class SharePointRestoreRule
    {
        private JalderiaSharePointRestoreRule rule;

        public SharePointRestoreRule()
        {
            // Only IsMultiServerRestore is set explicitly; Components and NewLocation keep the
            // wrapped type's defaults until they are assigned.
            rule = new JalderiaSharePointRestoreRule { IsMultiServerRestore = false};
        }

        public SharePointRestoreRule(bool isMultiServerRestore, string[] components, string[] newLocation)
        {
            // The arrays are handed to the wrapped rule as given, with no null or length check.
            rule = new JalderiaSharePointRestoreRule { IsMultiServerRestore = isMultiServerRestore, Components = components, NewLocation = newLocation };
        }

        public bool IsMultiServerRestore
        {
            get { return rule.IsMultiServerRestore; }
            set { rule.IsMultiServerRestore = value; }
        }

        public string[] NewLocation
        {
            get { return rule.NewLocation; }
            set { rule.NewLocation = value; }
        }

        public string[] Components
        {
            get { return rule.Components; }
            set { rule.Components = value; }
        }
    }
}
