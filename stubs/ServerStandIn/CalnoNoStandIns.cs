// Stand-in for the global server's users service (wsUsers.asmx beside the client service) of the old
// CalnoNo client: GetUserIp names the data server of a login the store holds, and nothing for a
// login it does not know. Also the old data server's utilities service (RDSS1 utilities.asmx) in the
// form CalnoNo's recovery calls it: the files to recover, asked by login without a password.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface IWsUsers
    {
        [OperationContract(Action = "http://tempuri.org/GetUserIp")]
        string GetUserIp(string login);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WsUsersStandIn : IWsUsers
    {
        private readonly StandIn _host;

        public WsUsersStandIn(StandIn host)
        {
            _host = host;
        }

        public string GetUserIp(string login)
        {
            return _host.Store.Find(login) == null ? string.Empty : _host.BackupHost;
        }
    }

    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.dorbevex.com/v2webservices/")]
    public interface IOldUtilities
    {
        [OperationContract(Action = "http://www.dorbevex.com/v2webservices/getMetaDataAboutFilesToRecover")]
        CalnoNo.WSUtilities.Recovery[] getMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, ref string errorMessage);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class OldUtilitiesStandIn : IOldUtilities
    {
        private readonly StandIn _host;

        public OldUtilitiesStandIn(StandIn host)
        {
            _host = host;
        }

        /// <summary>
        /// Each input is FDLIST{fileId}?DELT{versionId} (or ?-1 for the newest version); the answer
        /// points at this stand-in's download address for that version's contents. A login the store
        /// does not hold, or a file it does not hold for that login, gets no answer and a message.
        /// </summary>
        public CalnoNo.WSUtilities.Recovery[] getMetaDataAboutFilesToRecover(string[] strarrInp, string timeofrecovery, string uname, ref string errorMessage)
        {
            if (_host.Store.Find(uname) == null)
            {
                errorMessage = "Unknown user " + uname;
                return null;
            }
            var result = new List<CalnoNo.WSUtilities.Recovery>();
            foreach (string input in strarrInp ?? new string[0])
            {
                var parts = (input ?? string.Empty).Split('?');
                long fileId, versionId;
                if (parts.Length != 2 || !parts[0].StartsWith("FDLIST") || !long.TryParse(parts[0].Substring(6), out fileId)
                    || !long.TryParse(parts[1].StartsWith("DELT") ? parts[1].Substring(4) : parts[1], out versionId))
                {
                    errorMessage = "Invalid input " + input;
                    return null;
                }
                var file = _host.Store.Read(d => d.Files.FirstOrDefault(f => f.UserName == uname && f.FileId == fileId && !f.Deleted));
                var version = file == null ? null : versionId > 0 ? file.Versions.FirstOrDefault(v => v.VersionId == versionId) : file.Versions.Last();
                if (version == null)
                {
                    errorMessage = "File not found " + input;
                    return null;
                }
                result.Add(new CalnoNo.WSUtilities.Recovery
                {
                    DownLoadPath = _host.DownloadUrl,
                    VSystemName = file.SystemName,
                    FileName = file.FolderPath.TrimEnd('\\') + "\\" + file.FileName,
                    AdditionalInfo = new[]
                    {
                        new CalnoNo.WSUtilities._RecoveryInfo
                        {
                            VListPK = file.FileId.ToString(), DeltaPK = version.VersionId.ToString(), ServerFileName = version.ServerFileName,
                            ClientFileName = file.FileName, IsCompressed = true
                        }
                    }
                });
            }
            errorMessage = string.Empty;
            return result.ToArray();
        }
    }
}
