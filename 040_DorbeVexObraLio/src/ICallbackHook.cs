/*
 * Declares one parameterless action, DoAction, for implementers to supply.
 */
using VALSAFEN.Client.Core.Engines;

namespace DorbeVex.ObraLio
{
    public interface ICallbackHook
    {
        void DoAction();
    }
}
