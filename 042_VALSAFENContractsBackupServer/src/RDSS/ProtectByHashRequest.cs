using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    // VALSAFEN-5016: After the VALSAFEN-3119 patch, we got the Silverlight <-> C# namespace naming conflict
    // in the Protect client method interface checking, as some type names are the same,
    // but the DataContract namepaces were not implicity different.
    // For new (i.e. SystemDataStore) methods, we just make them explicitly different by this Namespace property.
    [DataContract(Name = "ProtectByHashRequest", Namespace = "http://www.mirinix.com.au/protect/")]
    public class ProtectByHashRequest : FMS.ClientBackupService.SecureRequest
    {
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime ClientProtectDate { get; set; }

        /// <summary>
        /// Each entry carries its own Index; the result echoes it per file.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ProtectByHashFileInfo[] Files { get; set; }
    }
}
