/*
 * Sealed, serializable virtualization parameters whose constructor always sets Type to
 * ApplicationType.Exchange.
 */
namespace Jalderia.Common.GranularRecovery
{
    using System;

    [Serializable]
    public sealed class GranularRecoveryVirtualizationParams : ApplicationVirtualizationParams
    {
        public GranularRecoveryVirtualizationParams()
        {
            Type = ApplicationType.Exchange;
        }
    }
}
