/*
 * Picks zip compression levels from the file extension. Extensions listed in the
 * ZipLevel0Extensions setting get no container compression and the fastest entry level; all others
 * use the default level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zlib;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class ZipLevelResolver
    {
        /// <summary>
        /// Each entry is given one leading dot and compared ignoring case, so "jpg", ".jpg" and
        /// "JPG" all match a file whose Extension is ".jpg".
        /// </summary>
        private static readonly HashSet<string> NonCompressibleExtensions =
            new HashSet<string>(
                ApplicationSettings.ZipLevel0Extensions
                    .Distinct()
                    .Select(item => "." + item.TrimStart('.')), StringComparer.OrdinalIgnoreCase);

        public CompressionLevel GetZipEntryCompressionLevel(DataUnit dataUnit)
        {
            return NonCompressibleExtensions.Contains(dataUnit.Extension) ? CompressionLevel.BestSpeed : CompressionLevel.Default;
        }

        public CompressionLevel GetZipContainerCompressionLevel(DataUnit dataUnit)
        {
            return NonCompressibleExtensions.Contains(dataUnit.Extension) ? CompressionLevel.None : CompressionLevel.Default;
        }
    }
}
