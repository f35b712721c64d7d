using System;

namespace DorbeVex.Client.Library.Core.FileFolderPolicy
{
    /// <summary>
    /// retention policy type
    /// </summary>
    public static class FileFolderRetentionPolicyTypeHelper
    {
        /// <summary>
        /// Convert to localizable string.
        /// </summary>
        /// <returns>policy name in string.</returns>
        public static string ToLocalizableString(this VALSAFEN.Operations.Shared.RetentionPolicyType policyType)
        {
            // Kinds without a mapping below fall to the default branch, so the caller always gets
            // a non-empty name rather than this empty value.
            string returnString = string.Empty;
            switch (policyType)
            {
                case VALSAFEN.Operations.Shared.RetentionPolicyType.FileFolderRemoveDeletedFiles:
                    returnString = Library.Properties.Resources.RemoveDeletedFiles;
                    break;
                case VALSAFEN.Operations.Shared.RetentionPolicyType.FileFolderRemoveUnchangedFiles:
                    returnString = Library.Properties.Resources.RemoveUnchangedFiles;
                    break;
                case VALSAFEN.Operations.Shared.RetentionPolicyType.ImageStreamMoveToCloud:
                    returnString = Library.Properties.Resources.MoveFilesToCloud;
                    break;
                default:
                    // Any other policy kind shows its enum member name, which is not localized;
                    // add a case and a resource string for each new kind meant for users.
                    returnString = policyType.ToString();
                    break;
            }
            return returnString;
        }
    }
}
