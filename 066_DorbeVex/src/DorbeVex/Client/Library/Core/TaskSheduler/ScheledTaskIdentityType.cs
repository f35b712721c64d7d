/*
 * Two identity choices: a principal name or credentials.
 */
namespace DorbeVex.Client.Library.Core.TaskSheduler
{
    public enum ScheledTaskIdentityType
    {
        PrincipalName,
        Credentials
    }
}
