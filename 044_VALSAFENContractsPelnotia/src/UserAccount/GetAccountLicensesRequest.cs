/*
 * Asks for an account's product licenses by credentials; RequiredProductTypes is optional, so it
 * may arrive absent and stay null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

[DataContract(Namespace = Common.NamespaceUri)]
public class GetAccountLicensesRequest
{
    [DataMember(IsRequired = true)]
    public string UserName { get; set; }

    [DataMember(IsRequired = true)]
    public string Password { get; set; }

    [DataMember]
    public List<Products> RequiredProductTypes { get; set; }
}
