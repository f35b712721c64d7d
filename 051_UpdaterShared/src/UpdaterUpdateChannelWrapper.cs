/*
 * Wrapper for the updater itself. Its product name "Updater" makes the base class skip
 * self-updating, and the installed version is read from Updater.exe.
 */
using System;

namespace Updater.Shared
{
    public class UpdaterUpdateChannelWrapper : UpdateChannelWrapper
    {
        public override string ProductName { get; } = "Updater";

        public override Version GetInstalledProductVersion()
        {
            return UpdateChannelEngineFactory.GetUpdaterVersion();
        }

        public override void PrepareForUpdate()
        {
        }
    }
}
