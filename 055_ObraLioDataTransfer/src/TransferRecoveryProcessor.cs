using DorbeVex.Client.Library.Core.Recovery;

namespace ObraLio.DataTransfer
{
    /// <summary>
    /// Processor that never stops and ignores progress messages, so the recovery lookup always runs
    /// to completion.
    /// </summary>
    class TransferRecoveryProcessor : IRecoveryProcessor
    {
        public TransferRecoveryProcessor(IRecoveryContext context)
        {
            Context = context;
        }

        public bool IsStop()
        {
            return false;
        }

        public void OnOperation(string operation)
        {
            
        }

        public IRecoveryContext Context { get; private set; }
    }
}
