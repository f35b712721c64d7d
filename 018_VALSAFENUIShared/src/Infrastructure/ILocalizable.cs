namespace VALSAFEN.UI.Shared.Infrastructure
{
    /// <summary>
    /// Interface for localizable values (converting into other language).
    /// </summary>
    public interface ILocalizable
    {
        /// <summary>
        /// Gets the value being wrapped.
        /// </summary>
        object WrappedValue { get; }
    }
}
