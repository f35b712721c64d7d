namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Published by RecoveryService while it refreshes the recovery database: the stage and how
    /// many items that stage has handled so far.
    /// </summary>
    public class RecoveryServiceProgressMessage
    {
        public enum OperationTypes
        {
            GettingRecoveryData,
            GettingDeletedData,
            CleanUpFiles,
            CleanUpDirectories
        }

        public RecoveryServiceProgressMessage(OperationTypes operationType, long count)
        {
            OperationType = operationType;
            Count = count;
        }

        public OperationTypes OperationType { get; private set; }

        public long Count { get; private set; }
    }
}
