/*
 * Lets a holder expose a replaceable web service of T.
 */
using VALSAFEN.Contracts.Shared;

namespace DorbeVex.Client.Library.Web {

    public interface IWebServiceOwner<T> {
        IWebService<T> Service { get; set; }
    }
}
