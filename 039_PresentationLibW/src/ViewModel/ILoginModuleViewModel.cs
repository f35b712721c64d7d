/*
 * Common base for login modules: events raised when an action starts and completes.
 */
namespace PresentationLibW.ViewModel
{
    public interface ILoginModuleViewModel
    {
        event System.EventHandler ActionStarted;

        event ActionCompletedHandler ActionCompleted;
    }
}
