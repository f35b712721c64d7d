using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Caching
{
    public interface ICacheFilter
    {
        /// <summary>
        /// Simulate a cache to determine if it's possible 
        /// </summary>
        /// <param name="unit">The unit that shall be cached</param>
        /// <returns>True if the cache can be made, false otherwise</returns>
        bool CanCache(DataUnit unit);
    }
}
