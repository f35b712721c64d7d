/*
 * Holds three file exclusion rules, by age, by a size above a limit and by a size below a limit,
 * and pairs each value with its own Enabled flag.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class ExclusionFilesSettingsContract
    {
        [DataMember]
        public Boolean ExcludeFilesOlderThanDateTicksEnabled { get; set; }

        [DataMember]
        public Int64 ExcludeFilesOlderThanDateTicks { get; set; }

        /// <summary>
        /// The two size limits use different units, megabytes here and kilobytes below, as their
        /// names state.
        /// </summary>
        [DataMember]
        public Boolean ExcludeFilesLargerThanMbEnabled { get; set; }

        [DataMember]
        public Int64 ExcludeFilesLargerThanMb { get; set; }
        [DataMember]
        public Boolean ExcludeFilesSmallerThanKbEnabled { get; set; }

        [DataMember]
        public Int64 ExcludeFilesSmallerThanKb { get; set; }
    }
}
