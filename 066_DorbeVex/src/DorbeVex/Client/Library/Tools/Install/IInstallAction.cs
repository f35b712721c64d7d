/*
 * Describes one install step that reports whether it can run, runs against an InstallationResults
 * object, and raises status changes tagged with its name.
 */
namespace DorbeVex.Client.Library.Tools.Install
{
    public interface IInstallAction
    {
        string Name { get; }

        string Description { get; }

        string Status { get; }

        bool CanExecute(out string details);

        bool Execute(object parameter, InstallationResults results);

        event InstallProgressEventHandler InstallProgress;
    }

    public delegate void InstallProgressEventHandler(string installActionName, string newStatus);
}
