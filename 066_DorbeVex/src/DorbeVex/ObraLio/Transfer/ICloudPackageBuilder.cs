/*
 * Contracts for packing data units into cloud packages: a builder collects units through Add, and
 * NextPackage or LastPackage use a disposable factory, tied to a backup session, to create each
 * package.
 */
using VALSAFEN.Client.Core.Domain;


namespace DorbeVex.ObraLio.Transfer {

    public interface ICloudPackageFactory : System.IDisposable {
        DorbeVex.Client.Library.IBackupSession Session { get; }
        ICloudPackage New(System.Collections.Generic.IReadOnlyCollection<DataUnit> units);
    }
    public interface ICloudPackageBuilder
    {
        void Add(DataUnit unit);
        ICloudPackage NextPackage(ICloudPackageFactory cloudPackageFactory);
        ICloudPackage LastPackage(ICloudPackageFactory cloudPackageFactory);
    }
}
