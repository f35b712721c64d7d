/*
 * Image stream policy kinds, with implicit values that start at zero with Replicate.
 */
namespace DorbeVex.Client.Library.Core.ImagestreamPolicy
{
    public enum ImageStreamPolicyType
    {
        Replicate,
        ForeverSave,
        Archive,
        TimeLimitedBackup,
        CloudTimeLimitedBackup
    }
}
