using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// MS SharePoint protection options.
    /// </summary>
    public sealed class MsSharePointProtectionRule
    {
        /// <summary>
        /// Creates MS SharePoint protection options.
        /// </summary>
        public MsSharePointProtectionRule()
        {
            // The default constructor is the same as passing false.
            rule = new JalderiaSharePointProtectionRule { IsMultiServerBackup = false };
        }

        /// <summary>
        /// Creates MS SharePoint protection options.
        /// </summary>
        /// <param name="isMultiServerBackup">Indicates whether to backup multiserver farm.</param>
        public MsSharePointProtectionRule(bool isMultiServerBackup)
        {
            rule = new JalderiaSharePointProtectionRule { IsMultiServerBackup = isMultiServerBackup };
        }

        private JalderiaSharePointProtectionRule rule;

        /// <summary>
        /// Indicates whether to backup multiserver farm.
        /// </summary>
        public bool IsMultiServerBackup
        {
            get
            {
                return rule.IsMultiServerBackup;
            }
            set
            {
                rule.IsMultiServerBackup = value;
            }
        }
    }
}
