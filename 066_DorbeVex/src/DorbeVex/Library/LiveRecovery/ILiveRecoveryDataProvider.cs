/*
 * Contract to save a collection of live recovery configs and load them per account id.
 */
using DorbeVex.Library.LiveRecovery;
using System.Collections.Generic;

namespace DorbeVex.Library.LiveRecovery
{
    public interface ILiveRecoveryDataProvider
    {
        void SaveConfig(IList<LiveRecoveryConfig> configCollection);
        List<LiveRecoveryConfig> LoadConfig(long accountId);
    }
}
