using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Plugins.Uploader.EllaRix.Transfer
{
    /// <summary>
    /// Uploads each data unit of a package to a new file in the upload folder the backup server
    /// gives, in packets through a CloudStream over the upload server's transfer channel, and
    /// confirms the uploaded files to the backup server.
    /// </summary>
    public class CloudPackage : CloudPackageBase
    {
        private CloudStream _current;

        public CloudPackage(IReadOnlyCollection<DataUnit> backupsetFiles, IBackupSession session)
            : base(backupsetFiles, session)
        {
        }

        /// <summary>
        /// The file being uploaded is stuck or failing past the failover limits.
        /// </summary>
        public override bool IsStuck => _current?.IsStuck ?? false;

        public override TimeSpan WebFailsTime => _current?.WebFailTime ?? TimeSpan.Zero;

        public override void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent)
        {
            Guard.AgainstNull(encKey, nameof(encKey));
            var uploadUrl = WS.Binding.UploadUrl;
            var uploaded = new List<EllaRixFile>();

            foreach (var dataUnit in BackupsetFiles)
            {
                if (SessionCancellation.IsCanceled())
                {
                    break;
                }

                try
                {
                    var uploadPath = BackupServer.GetUploadPath(dataUnit.Size, Session.BackupTerminationToken);
                    var file = new EllaRixFile(dataUnit, uploadPath, encKey, Session.BackupType.ToRDSSBackupType());
                    var channel = new TransferChannel(uploadUrl, uploadPath.TrimEnd('\\') + "\\" + file.Name);
                    using (_current = new CloudStream(channel, Session, uploadUrl, forceCancel, uploadPauseEvent))
                    {
                        // Closing the file's streams closes the cloud stream, which sends the last packet.
                        file.Upload(new DelegatingUploadStream(new UploadFileInfoExt(new UploadFileInfo { ServerFileName = file.Name }, uploadPath), _current), EventBus, SessionCancellation, FileReader);
                        file.Crc32 = _current.Crc32;
                    }

                    uploaded.Add(file);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    if (SessionCancellation.IsCanceled())
                    {
                        break;
                    }

                    EventBus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit,
                        e is WebException || e is RestransferException ? Resources.InternetConnectionLost : Resources.FailedToUpload_ServerError));
                }
                finally
                {
                    _current = null;
                }
            }

            CommitPackage(uploaded, null, BackupsetFiles.Count);
        }
    }
}
