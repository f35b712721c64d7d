/*
 * Parameterless delegate with no return value, for invoking a method indirectly.
 */
namespace VALSAFEN.Client.Core.Agent
{
    public delegate void AsyncMethodCaller();
}
