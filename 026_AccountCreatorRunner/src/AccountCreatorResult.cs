/*
 * Outcome codes that AccountCreator reports for each Windows account it processes.
 */
namespace AccountCreatorRunner
{
    public enum AccountCreatorResult
    {
        None,
        Success,
        InvalidRegistryItems,
        InvalidUsername,
        InvalidEmail,
        AlreadyAuthenticated,
        FailedToCreateAccount,
        FailedToAuthenticate,
        AnUserHasExisted
    }
}
