namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Published by RecoveryService when a refresh stage ends; All ends the whole refresh and
    /// carries its error, null when it succeeded.
    /// </summary>
    public class RecoveryServiceFinishedMessage
    {
        public enum OperationTypes
        {
            GettingRecoveryData,
            GettingDeletedData,
            All
        }

        public RecoveryServiceFinishedMessage(OperationTypes operationType, string error = null)
        {
            OperationType = operationType;
            Error = error;
        }

        public OperationTypes OperationType { get; private set; }

        public string Error { get; private set; }
    }
}
