/*
 * Contract for a settings document that exposes a settable UTC collection time.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    public interface IMigrationSettingsDocument
    {
        DateTime CollectedUtc { get; set; }
    }
}
