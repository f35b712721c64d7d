using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// Implemented by types that hold a web service for T, which can be read or replaced.
    /// </summary>
    public interface IWebServiceOwner<T>
    {
        IWebService<T> Service { get; set; }
    }
}
