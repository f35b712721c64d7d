using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core {
    /// <summary>
    /// interface to create new DataUnit objects
    /// </summary>
    public interface IPathBuilder {

        /// <summary>
        /// Build new DataUnit
        /// </summary>
        DataUnit NewDataUnit( string name, int position, bool last );
    }
}
