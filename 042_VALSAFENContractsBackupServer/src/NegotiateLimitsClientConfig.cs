using System;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.BackupServer
{
    /// <summary>
    /// Serialized with XmlSerializer, so the public fields below map to XML attributes on this
    /// element.
    /// </summary>
    [Serializable]
    public class NegotiateLimitsClientConfig
    {
        /// <summary>
        /// Delay sits in an XML attribute; renaming the field changes the attribute name clients
        /// read.
        /// </summary>
        [XmlAttribute]
        // <summary>
        // Delay in milliseconds between two requests from signle user.
        // </summary>
        public Int64 Delay;


        /// <summary>
        /// This factor is used to calculate client-side delay between threads
        /// instead of standard Delay, when account is marked as new.
        /// </summary>
        [XmlAttribute]
        public float NewAccountDelayFactor;

        /// <summary>
        /// Number of days, when the account is marked as new.
        /// </summary>
        [XmlAttribute]
        public UInt32 AccountIsNewDays;
    }

}
