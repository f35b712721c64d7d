/*
 * Abstract logged base whose subclasses report whether MS Exchange and MS SQL are present.
 */
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace DorbeVex.Client.Library.Tools.Server
{
    public abstract class ServerToolsEngine : Logged
    {
        public abstract bool GetIsMSExchangePresent();

        public abstract bool GetIsMSSqlPresent();
    }
}
