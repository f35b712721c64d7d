/*
 * Declares a check for whether a needed version is installed, and its installation.
 */
namespace DorbeVex.Client.Library.Core.Jallero
{
    public interface IJalleroVersionManager
    {
        bool IsNeededVersionInstalled();
        void InstallNeededVersion();
    }
}
