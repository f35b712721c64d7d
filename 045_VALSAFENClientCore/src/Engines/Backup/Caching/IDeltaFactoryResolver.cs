/*
 * Picks an IDeltaFactory either for a unit by its baseline or for an already cached file. The Try
 * forms return false instead of a factory or a type.
 */
using System;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface IDeltaFactoryResolver
    {
        bool TryResolveByBaseLine(DataUnit unit, out IDeltaFactory factory);

        bool TryResolveByBaseLineType(DataUnit unit, out Type factoryType);

        IDeltaFactory ResolveByCachedFile(string cachedFilePath);
    }
}
