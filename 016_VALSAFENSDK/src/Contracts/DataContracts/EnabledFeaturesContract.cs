/*
 * Feature switches sent as one object: eight booleans, each saying whether one feature is on. The
 * type carries both Serializable and DataContract, so it works with DataContractSerializer and
 * with serializers that honor the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [Serializable]
    [DataContract]
    public class EnabledFeaturesContract
    {
        [DataMember]
        public bool AdvancedFolder { get; set; }

        [DataMember]
        public bool Sql { get; set; }

        [DataMember]
        public bool Exchange { get; set; }

        [DataMember]
        public bool LocalBackup { get; set; }

        [DataMember]
        public bool BandwidthThrottling { get; set; }

        [DataMember]
        public bool UpgradeStep { get; set; }

        [DataMember]
        public bool CongratulationsStep { get; set; }

        [DataMember]
        public bool BareMetal { get; set; }
    }
}
