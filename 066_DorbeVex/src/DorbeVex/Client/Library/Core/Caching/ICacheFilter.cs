/*
 * A single predicate that decides, per DataUnit, whether that unit may be cached.
 */
namespace DorbeVex.Client.Library.Core.Caching
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    public interface ICacheFilter
    {
        bool CanCache( DataUnit unit );
    }
}
