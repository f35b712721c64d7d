/*
 * Nine implicitly numbered values, None through MainWindow as 0 to 8; None is the default, and
 * inserting a member shifts every later number.
 */
namespace VALSAFEN.Contracts.Shared
{
    public enum UpgradePageSource
    {
        None,
        ClassicView,
        HomePage,
        Wizard,
        ExpiredPage,
        Messaging,
        MyAccount,
        AccountManagementPage,
        MainWindow
    }
}
