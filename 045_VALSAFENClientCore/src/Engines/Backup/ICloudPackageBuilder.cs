/*
 * Accumulates units with Add and hands out packages through a supplied factory, with LastPackage
 * kept separate from NextPackage.
 */
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloudPackageBuilder
    {
        void Add(DataUnit unit);

        ICloudPackage NextPackage(ICloudPackageFactory cloudPackageFactory);

        ICloudPackage LastPackage(ICloudPackageFactory cloudPackageFactory);
    }
}
