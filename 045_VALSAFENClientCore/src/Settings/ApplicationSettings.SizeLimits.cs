using System;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// Size bounds (minimum, maximum) of the smart scanner's file-type accumulators.
    /// </summary>
    public static partial class ApplicationSettings
    {
        public static FileSize[] DocumentsSizeLimits => GetFileSizeLimits("DocumentsFilterSizeLimits", "DocumentsFilterUnitLimits");

        public static FileSize[] ImagesSizeLimits => GetFileSizeLimits("ImagesFilterSizeLimits", "ImagesFilterUnitLimits");

        public static FileSize[] MusicSizeLimits => GetFileSizeLimits("MusicFilterSizeLimits", "MusicFilterUnitLimits");

        public static FileSize[] VideoSizeLimits => GetFileSizeLimits("VideoFilterSizeLimits", "VideoFilterUnitLimits");

        public static FileSize[] CustomSizeLimits => GetFileSizeLimits("CustomFilterSizeLimits", "CustomFilterUnitLimits");

        /// <summary>
        /// Each key holds two comma-separated entries paired by position: sizes "0,2" with units
        /// "Bytes,GB" give {0 Bytes, 2 GB}.
        /// </summary>
        private static FileSize[] GetFileSizeLimits(string sizeKey, string unitKey)
        {
            string[] sizes = GetSettings("0,2", sizeKey).Split(',');
            string[] units = GetSettings("Bytes,GB", unitKey).Split(',');

            return new[]
            {
                new FileSize(Convert.ToUInt64(sizes[0].Trim()), (SizeUnit)Enum.Parse(typeof(SizeUnit), units[0].Trim())),
                new FileSize(Convert.ToUInt64(sizes[1].Trim()), (SizeUnit)Enum.Parse(typeof(SizeUnit), units[1].Trim()))
            };
        }
    }
}
