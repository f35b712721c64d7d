/*
 * ImageStream policy kinds. Only Replicate has an explicit value of 0, so the rest follow as 1 to
 * 4 in order.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public enum ImageStreamPolicyType
    {
        Replicate = 0,
        ForeverSave,
        Archive,
        TimeLimitedBackup,
        CloudTimeLimitedBackup
    }
}
