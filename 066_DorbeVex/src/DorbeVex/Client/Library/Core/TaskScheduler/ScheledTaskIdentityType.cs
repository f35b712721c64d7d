/*
 * Lists two ways to give a scheduled task's identity: by principal name or by credentials.
 */
namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    public enum ScheledTaskIdentityType
    {
        PrincipalName=0,
        Credentials=1
    }
}
