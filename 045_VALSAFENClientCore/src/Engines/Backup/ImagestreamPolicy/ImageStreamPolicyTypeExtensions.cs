/*
 * Maps each ImageStreamPolicyType value to a localised description taken from Resources.
 */
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public static class ImageStreamPolicyTypeExtensions
    {
        /// <summary>
        /// Each of the five named values has its own resource string. Any other value, such as an
        /// integer cast outside the enum, returns an empty string instead of throwing.
        /// </summary>
        public static string Description(this ImageStreamPolicyType option)
        {
            switch (option)
            {
                case ImageStreamPolicyType.Replicate:
                    return Resources.ImageStreamPolicyTypeExtensions_Description_Replicate;

                case ImageStreamPolicyType.ForeverSave:
                    return Resources.ImageStreamPolicyTypeExtensions_Description_ForeverSave;

                case ImageStreamPolicyType.Archive:
                    return Resources.ImageStreamPolicyTypeExtensions_Description_Archive;

                case ImageStreamPolicyType.TimeLimitedBackup:
                    return Resources.ImageStreamPolicyTypeExtensions_Description_TimeLimitedBackup;

                case ImageStreamPolicyType.CloudTimeLimitedBackup:
                    return Resources.ImageStreamPolicyTypeExtensions_Description_CloudTimeLimited;

                default:
                    return string.Empty;
            }
        }
    }
}
