using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Event args that are raised when download status has changed.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private long _bytesDownloaded;  //Downloaded bytes
        private long _bytesTotal;   //Total bytes

        public ProgressEventArgs(long bytesDownloaded, long bytesTotal)
        {
            _bytesDownloaded = bytesDownloaded;
            _bytesTotal = bytesTotal;
        }

        public long BytesDownloaded
        {
            get
            {
                return _bytesDownloaded;
            }
        }

        public long BytesTotal
        {
            get
            {
                return _bytesTotal;
            }
        }

        /// <summary>
        /// Percentage as an int; a BytesTotal of zero throws, and a BytesTotal of -1 gives a
        /// negative value.
        /// </summary>
        public int ProgressRead
        {
            get
            {
                // Multiplies before dividing so integer division keeps precision, e.g. 1500 of
                // 3000 bytes gives 150000 / 3000 = 50.
                return (int)((_bytesDownloaded * 100) / _bytesTotal);
            }
        }
    }
 /// <summary>
    /// Event args that are raised when download process successfully finished
    /// </summary>
    public class FinishEventArgs : EventArgs
    {
        private string _info;           //Finish info returned by downloader
        private DownloadResult _result;  //Result of downloading

        public FinishEventArgs(string info, DownloadResult result)
        {
            _info = info;
            _result = result;
        }

        /// <summary>
        /// Result of downloading
        /// </summary>
        public DownloadResult Result
        {
            get { return _result; }
        }

        /// <summary>
        /// Finish info returned by downloader
        /// messages can be set if Result is different to Successfully
        /// </summary>
        public string Info
        {
            get { return _info; }
        }
    }

    /// <summary>
    /// Downloads one URL to a local file on the calling thread; Stop, Pause and Resume are meant to
    /// be called from another thread while Start runs.
    /// </summary>
    public class DownloadAgent
    {
        private bool _pause = false;
        private bool _stop = false;

        private string _downloadURL;    //Path of file which we going to download
        private string _downloadPath;   //Where file will be downloaded
        private string _finishInfo = string.Empty;  //Info about finish of process
        private long _bytesRead;    //How many bytes are read
        private long _totalBytes;   //How many bytes are total
        private DownloadResult _result;  //Result of operation
        private DateTime _lastRaiseProgressEvent;  //Time when last progress event raised

        public DownloadAgent(string downloadURL, string downloadPath)
        {
            _downloadURL = downloadURL; _downloadPath = downloadPath;
            // Backdates the last progress time by a day so the first chunk read always raises
            // Progress.
            _lastRaiseProgressEvent = DateTime.Now.AddDays(-1);
            // Stays -1 until a response arrives, and ContentLength is also -1 when the server
            // sends no length.
            _totalBytes = -1;
        }



        public event ProgressEventHandler Progress;
        public event FinishEventHandler Finish;

        /// <summary>
        /// Same integer percentage as ProgressEventArgs: throws while TotalBytes is zero and is
        /// negative while it is -1.
        /// </summary>
        public int ProgressRead
        {
            get
            {
                return (int)((_bytesRead * 100) / _totalBytes);
            }
        }

        public long BytesRead
        {
            get
            {
                return _bytesRead;
            }
        }

        public long TotalBytes
        {
            get
            {
                return _totalBytes;
            }
        }

        public DownloadResult Result
        {
            get
            {
                return _result;
            }
        }

        public string FinishInfo
        {
            get
            {
                return _finishInfo;
            }
        }

        /// <summary>
        /// Throttles Progress to at most one event every 500 ms; chunks read in between only update
        /// BytesRead.
        /// </summary>
        protected virtual void OnByteProgress()
        {
            if ((DateTime.Now - _lastRaiseProgressEvent).TotalMilliseconds < 500) return;
            _lastRaiseProgressEvent = DateTime.Now;
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(_bytesRead, _totalBytes));

            }
        }

        /// <summary>
        /// Raise on finish event with all param same to create FinishEventArgs object
        /// </summary>
        /// <param name="finishInfo">Finish info</param>
        /// <param name="result">Download result</param>
        protected virtual void OnFinish(string finishInfo, DownloadResult result)
        {
            _result = result;
            _finishInfo = finishInfo;
            if (Finish != null)
            {
                Finish(this, new FinishEventArgs(finishInfo, result));
            }
        }

        /// <summary>
        /// Stop working
        /// this function stop downloading process
        /// </summary>
        public void Stop()
        {
            System.SysLog.Trace("Stop download");
            _stop = true;
            // Clears the pause so a paused download leaves its wait loop and sees the stop.
            _pause = false;
        }

        /// <summary>
        /// pause working
        /// This function pause download process. 
        /// When download background thread alive it will be waiting
        /// </summary>
        public void Pause()
        {
            _pause = true;
        }

        /// <summary>
        /// Resume working
        /// This function activity downloading again
        /// </summary>
        public void Resume()
        {
            _pause = false;
        }

        /// <summary>
        /// Start downloading
        /// </summary>
        public void Start()
        {
            // Resets both flags so an agent stopped before can be started again.
            _pause = false; _stop = false;
            Stream instream = null; Stream outstream = null;
            HttpWebResponse resp = null; bool succeeded = false;

            System.SysLog.Trace("Start download from \"{0}\" to \"{1}\".", _downloadURL, _downloadPath);
           
            //Suppression du fichier local s'il existe
            if (File.Exists(_downloadPath))
            {
                System.SysLog.Trace("File already exist, delete it - {0}", _downloadPath);
                File.Delete(_downloadPath);
            }

            try
            {
                // Sends the current Windows user's credentials with the request.
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(_downloadURL);
                req.Credentials = CredentialCache.DefaultCredentials;

                resp = (HttpWebResponse)req.GetResponse();

                // Taken from the response header; it is -1 when the server sends no length.
                _totalBytes = resp.ContentLength;
                instream = resp.GetResponseStream();
                outstream = new FileStream(_downloadPath, FileMode.Create, FileAccess.Write, FileShare.None);
                byte[] buffer = new byte[2048];
                int bytesRead;
                // Read returns 0 only at end of stream, which ends the loop and counts as success.
                while ((bytesRead = instream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    //Stop
                    if (_stop)
                    {
                        OnFinish("Process has been aborted by user", DownloadResult.Aborted);
                        return;
                    }
                    while (_pause) Thread.Sleep(200);
                    //Stop again, if stop was requested while paused
                    if (_stop)
                    {
                        OnFinish("Process has been aborted by user", DownloadResult.Aborted);
                        return;
                    }
                    //File read progress
                    outstream.Write(buffer, 0, bytesRead);
                    // Counts bytes already written to disk rather than a running sum, so it always
                    // matches the file size.
                    _bytesRead = outstream.Length;

                    OnByteProgress();
                }
                //Successfully finish
                System.SysLog.Trace("Download Successfully");
                succeeded = true;
                // Finish is raised after the streams are closed, so handlers can rely on the
                // file being closed.
                instream.Close();
            }
            catch (Exception e)
            {
                System.SysLog.LogError(e, "cannot download file");
                // Any failure, including the request, a write or an Aborted handler throwing,
                // ends as ServerError with the exception message.
                OnFinish(e.Message, DownloadResult.ServerError);
            }
            finally
            {
                if (outstream != null) outstream.Close();
                if (instream != null) instream.Close();
                if (resp != null) resp.Close();
            }
            if (succeeded) OnFinish(string.Empty, DownloadResult.Successfully);
        }
    }
}
