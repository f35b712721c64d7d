/*
 * States a state message can be in; Dispose sets OperationCompleted.
 */
namespace VALSAFEN.Client.Core.Messages
{
    public enum StateMessageTypes
    {
        OperationBegin,
        OperationCompleted,
    }
}
