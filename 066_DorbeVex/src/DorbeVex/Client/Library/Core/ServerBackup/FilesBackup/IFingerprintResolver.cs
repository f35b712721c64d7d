/*
 * Contract that maps a single DataUnit to its Fingerprint.
 */
using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core.ServerBackup.FilesBackup
{
    public interface IFingerprintResolver
    {
        Fingerprint Resolve(DataUnit unit);
    }
}
