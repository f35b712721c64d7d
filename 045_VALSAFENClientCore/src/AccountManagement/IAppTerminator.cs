/*
 * Contract for ending the application with an error message and reporting whether it ended.
 */
namespace VALSAFEN.Client.Core.AccountManagement
{
    public interface IAppTerminator
    {
        bool IsApplicationTerminated { get; }
        void TerminateApp(string errorMsg);
    }
}
