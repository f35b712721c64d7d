/*
 * Replaces the plain machine GUID stored as IdClient in ClientInfo.xml with an encrypted form,
 * when the storage database reports a version below 6.2.0. The value is checked to be a GUID,
 * encrypted with Windows DPAPI in machine scope and saved as base64 text in its place. A missing
 * file is only warned about, and any exception is caught and logged as a warning. On a rerun the
 * stored value is already base64 rather than a GUID, so ProtectGuid throws and the file stays as
 * it is.
 */
using System;
using System.IO;

using DorbeVex.Common.Xml;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_6_2_0 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_6_2_0(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected override Version Version => new Version(6, 2, 0);

        protected override void RunImpl()
        {
            if (StorageDbVersion() >= Version)
            {
                return;
            }

            string ClientInfoFileName = Path.Combine(CommonApplicationDataFolder, "ClientInfo.xml");

            if ( ! File.Exists(ClientInfoFileName))
            {
                Program.Log.Warn($"{nameof(UpgradeScriptTo_6_2_0)}: ClientInfo_file_does_not_exist - {{{ClientInfoFileName}}} !!!");
                return;
            }

            try
            {
                XmlFile ClientInfoFile = new XmlFile(ClientInfoFileName, Program.Log);
                // IdClient - MachineGuid IdClient in ClientInfo File
                var MachineGuid = ClientInfoFile.GetValue<string>("IdClient");

                var protectedMachineGuid = ProtectGuid(MachineGuid);

                // replace MachineGuid in ClientInfoFile
                ClientInfoFile.SetValue("IdClient", protectedMachineGuid);
                ClientInfoFile.Save(ClientInfoFileName);
            }
            catch (Exception ex)
            {
                Program.Log.Warn($"{nameof(UpgradeScriptTo_6_2_0)}: DO_NOT_REPLACE_MachineGuid - ERROR [{ex}] !!!");
            }

        }

        /// <summary>
        /// Throws on null, empty or non-GUID input. Guid.TryParse accepts surrounding whitespace,
        /// and the trimmed text is what gets encrypted. LocalMachine scope lets any account on the
        /// same machine decrypt the result, but not another machine; no extra entropy is used.
        /// </summary>
        protected string ProtectGuid(string idClient)
        {
            if (string.IsNullOrEmpty(idClient))
            {
                Program.Log.Warn($"{nameof(UpgradeScriptTo_6_2_0)}: Can't_save_IdClient_because_its_Null_or_Empty !!!");
                throw new ArgumentNullException(nameof(idClient));
            }

            if (!Guid.TryParse(idClient, out var idClientGuid))
            {
                Program.Log.Warn($"{nameof(UpgradeScriptTo_6_2_0)}: Can't_save_IdClient_because_its_not_a_GUID !!!");
                throw new ArgumentException(nameof(idClient));
            }

            var dataToProtect = System.Text.Encoding.UTF8.GetBytes(idClient.Trim());
            var resultBytesArr = System.Security.Cryptography.ProtectedData.Protect(dataToProtect, null, System.Security.Cryptography.DataProtectionScope.LocalMachine);

            string result = Convert.ToBase64String(resultBytesArr);
            return result;
        }
    }
}
