/*
 * Drives a native retention run through JalleroWrapper. The settings constructor applies a
 * JalleroCommandRetention, and ApplySettings forwards the base settings, credentials, key id and
 * each backup id to the native handle. CreateHandle opens that handle from the data catalog path
 * alone and logs the value it returns.
 */
using System;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
    public class RetentionEngine : CommonEngine<JalleroCommandRetention>, IRetentionEngine
    {
        public RetentionEngine(JalleroCommandRetention settings)
        {
            Console.WriteLine("Apply settings...");
            ApplySettings(settings);
        }

        protected override int CreateHandle()
        {
            var handle = JalleroWrapper.Retention_CreateHandle(Settings.DataCatalogPath);

            this.LogToConsole(handle);

            return handle;
        }

        public sealed override void ApplySettings(JalleroCommandRetention settings)
        {
            base.ApplySettings(settings);
            SetCredential(settings.Credentials);
            SetKeyId(settings.KeyId);

            // A null BackupIds adds nothing; each Guid is sent in its default text form, which is
            // 32 hex digits grouped 8-4-4-4-12 with hyphens.
            foreach (var backupId in settings.BackupIds ?? new Guid[0])
            {
                JalleroWrapper.Retention_AddBackupId(Handle, backupId.ToString());
            }
        }

        public void SetCredential(string login, string password)
        {
            // Both the login and the password must be non-empty; null is logged in place of the
            // values.
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password)) return;

            this.LogToConsole<object>(null);

            JalleroWrapper.Retention_SetCredential(Handle, login, password);
        }

        public void SetCredential(JalleroCredentials jalleroCredentials)
        {
            if (jalleroCredentials != null)
            {
                SetCredential(jalleroCredentials.Login, jalleroCredentials.Password);
            }
        }

        public void SetKeyId(string keyId)
        {
            if (string.IsNullOrEmpty(keyId)) return;
            // Unlike the restore engine, nothing is logged for the key id.
            JalleroWrapper.Retention_SetKeyId(Handle, keyId);
        }
    }
}
