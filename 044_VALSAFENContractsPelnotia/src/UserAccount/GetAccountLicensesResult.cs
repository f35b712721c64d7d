/*
 * Result code and product licenses returned for a license lookup.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class GetAccountLicensesResult
{
    [DataMember]
    public GetAccountLicensesResultEnum Result { get; set; }

    [DataMember]
    public List<ProductLicense> ProductLicenses { get; set; }

    /// <summary>
    /// DataContractSerializer skips constructors, so deserialized results may still hold null.
    /// </summary>
    public GetAccountLicensesResult()
    {
        ProductLicenses = new List<ProductLicense>();
    }
}
