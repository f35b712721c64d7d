namespace Operations
{
    /// <summary>
    /// The state of an operation: running until Dispose marks it completed.
    /// </summary>
    public enum OperationTypes
    {
        OperationStarted,
        OperationCompleted
    }
}
