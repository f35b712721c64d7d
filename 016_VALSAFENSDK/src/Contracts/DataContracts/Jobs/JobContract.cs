using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// Empty base type for job requests; its KnownType entries let three derived job contracts
    /// travel wherever JobContract is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OnlineBackupJobContract))]
    [KnownType(typeof(ImageStreamBackupJobContract))]
    [KnownType(typeof(RecoveryJobContract))]
    public class JobContract
    {
    }
}
