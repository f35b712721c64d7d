/*
 * Downloads one image from a URL into a fixed cache file and makes at most one attempt per
 * instance. Load first downloads into a uniquely named temporary file in the cache file's folder,
 * then copies it over the cache file, so a failed download leaves any earlier cached copy in
 * place. After the first call, whether it worked or not, later calls return the remembered path
 * with no network access. Download is virtual, so a subclass can replace the transfer.
 */
using System;
using System.IO;
using System.Net;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Settings.Rebranding
{
    public class MetaImage : Logged<MetaImage>
    {
        private string _filePath;
        private readonly string _url;
        /// <summary>
        /// Set in Load's finally block, so a failed attempt is remembered as well and is never
        /// retried by this instance.
        /// </summary>
        private bool _loaded;

        public string CachePath { get; }

        public MetaImage(string url, string cachePath)
        {
            CachePath = Guard.AgainstNullOrEmpty(cachePath, "cachePath");
            _url = Guard.AgainstNullOrEmpty(url, "url");
        }

        public string Url
        {
            get { return _url; }
        }

        /// <summary>
        /// Returns CachePath on success and null on any failure; notfound is true only for an HTTP
        /// 404, and later cached calls report it as false.
        /// </summary>
        public string Load(out bool notfound)
        {
            notfound = false;
            if (_loaded)
            {
                return _filePath;
            }

            _filePath = null;
            try
            {
                var tmpFile = Path.Combine(Path.GetDirectoryName(CachePath), Guid.NewGuid().ToString("N"));
                Download(tmpFile);
                // Overwrites an existing cache file; the temporary file is removed only after the
                // copy succeeds.
                File.Copy(tmpFile, CachePath, true);
                File.Delete(tmpFile);
                _filePath = CachePath;
            }
            catch (WebException webException)
            {
                Log.Warn("Cannot load [{0}]; WebExceptionStatus=[{1}]; [{2}]", _url, webException.Status, webException.Message);
                var response = webException.Response as HttpWebResponse;
                if (response == null)
                {
                    // No HTTP response, for example on a name resolution failure or a timeout;
                    // finally still marks the instance as loaded.
                    return null;
                }
                Log.Warn("HttpStatusCode=[{0}]", response.StatusCode);
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    notfound = true;
                }
            }
            catch (Exception exception)
            {
                Log.Warn("Cannot load [{0}]. {1}", _url, exception.Message);
            }
            finally
            {
                _loaded = true;
            }
            return _filePath;
        }

        protected virtual void Download(string cacheFilePath)
        {
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(_url, cacheFilePath);
            }
        }
    }
}
