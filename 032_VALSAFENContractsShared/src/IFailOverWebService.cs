/*
 * Extends the web service contract with a nullable, settable Attempts integer.
 */
namespace VALSAFEN.Contracts.Shared {
    public interface IFailOverWebService<T> : IWebService<T> {
        int? Attempts { get; set; }
    }
}
