/*
 * Turns a retention policy type into display text: three known kinds map to resource strings, and
 * any other value falls back to the enum's own text, so callers get a string for every input.
 */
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
        public static string ToLocalizableString(this VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy.RetentionPolicyType policyType)
        {
            // The empty starting value is never returned, because every switch branch, including
            // default, assigns a value.
            string returnString = string.Empty;
            switch (policyType)
            {
                case VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy.RetentionPolicyType.FileFolderRemoveDeletedFiles:
                    returnString = VALSAFEN.Client.Core.Properties.Resources.RemoveDeletedFiles;
                    break;
                case VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy.RetentionPolicyType.FileFolderRemoveUnchangedFiles:
                    returnString = VALSAFEN.Client.Core.Properties.Resources.RemoveUnchangedFiles;
                    break;
                case VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy.RetentionPolicyType.ImageStreamMoveToCloud:
                    returnString = VALSAFEN.Client.Core.Properties.Resources.MoveFilesToCloud;
                    break;
                default:
                    // A value without its own resource shows its enum member name, or its number
                    // if it matches no member, so this fallback is never empty.
                    returnString = policyType.ToString();
                    break;
            }
            return returnString;
        }
    }
}
