/*
 * A serializable license record whose data lives in plain public fields, with two computed
 * properties on top that are kept out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jalderia.ObjectModel.Licensing
{
    [Serializable]
    public class License
    {
        #region public fields

        public Guid Id;
        public string Name;
        public LicenseType LicenseType;
        public int Matter;
        public int ValidityPeriod;
        public DateTime? ExpirationTime;
        public XMLSerializableHashtable Restrictions;
        public int InstancesCount;
        public int Revision;
        public string Signature;
        public string ActivationId;
        public DateTime? ActivationTime;
        public DateTime CreationTime;
        public DateTime ModificationTime;
        /// <summary>
        /// Excluded from XML serialization, so an XML round trip does not restore it.
        /// </summary>
        [XmlIgnore] public IEnumerable<Guid> Enforcements;
        public LicenseState State;
        public string ActivationKey;
        public bool IsStandalone;

        public string Pcid;
        public string Email;  
        public string SerialNumber;    

        #endregion

        #region public properties
       
        [XmlIgnore]         
        public bool IsDemo
        {
            // Any count of zero or below, such as 0 or -1, marks the license as a demo.
            get { return 0 >= InstancesCount; }
        }

        [XmlIgnore]
        public LicenseMatter JalderiaMatter
        {
            // Cast without a range check, so a Matter number with no named LicenseMatter member
            // yields an unnamed enum value.
            get { return (LicenseMatter)Matter; }
        }
        
        #endregion
    }

}
