/*
 * Lists the backup sets held in a data catalog. The constructor stores the command; CreateHandle
 * then opens a catalog handle from the stored path, credentials and log file. EnumBackupSet has
 * the native side call back once per backup set, and each result is passed on to the caller.
 */
using System;
using System.Runtime.InteropServices;

using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
    public class DataCatalogEnumeratorEngine : CommonEngine<JalleroDataCatalogEnumeratorCommand>, IDataCatalogEnumeratorEngine
    {
        public DataCatalogEnumeratorEngine(JalleroDataCatalogEnumeratorCommand command)
        {
            // CreateHandle reads Settings, which is set only here through ApplySettings.
            ApplySettings(command);
        }

        public sealed override void ApplySettings(JalleroDataCatalogEnumeratorCommand settings)
        {
            base.ApplySettings(settings);
        }

        protected override int CreateHandle()
        {
            // If Credentials is null, a null login and password are passed.
            return JalleroWrapper.DataCatalog_CreateHandle(Settings.DataCatalogPath,
                Settings.Credentials?.Login,
                Settings.Credentials?.Password,
                Settings.LogFileName,
                uint.MaxValue);
        }

        public void EnumBackupSet(Action<BackupSetInfo> enumResultAction)
        {
            // The context pointer is IntPtr.Zero, and the callback ignores it.
            JalleroWrapper.DataCatalog_EnumBackupSet(Handle, IntPtr.Zero,
                (context, info) =>
                {
                    // The native side passes a pointer to each record, which is copied into a
                    // managed BackupSetInfo before the caller's action runs.
                    var data = (BackupSetInfo) Marshal.PtrToStructure(info, typeof(BackupSetInfo));

                    enumResultAction(data);
                    return;
                });
        }
    }
}
