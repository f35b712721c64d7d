/*
 * Branding for one named entity, fetched from a web location and cached on disk. The constructor
 * builds the entity URL and cache subfolder from the entity name and prepares the footers, banner,
 * logo and desktop icon as MetaImage entries, loading each at once. Text values come from the
 * entity's XML, which is loaded on first access. That XML is downloaded and cached; a 404 removes
 * the cached copy, and other download failures fall back to it.
 */
using System;
using System.IO;
using System.Net;
using VALSAFEN.Client.Core.Settings.Xml;
using DorbeVex.Common.Rebrand;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Settings.Rebranding
{

    public class WebRebranding : Logged, IRebranding
    {
        private const string FooterSuccessName = "successfull_message.png";
        private const string FooterFailedName = "failed_message.png";
        private const string LogoName = "logo.png";
        private const string HomepageBannerName = "Banner.png";
        private const string DesktopIconName = "Desktop.ico";
        private const string RebrandingXml = "rebranding.xml";
        private readonly string _cacheFolder;
        private readonly string _entityNameWithoutSpaces;
        private readonly string _entityUrl;
        private readonly MetaImage _entityDesktopico;
        private readonly MetaImage _entityFailedFooter;
        private readonly MetaImage _entityHomePageBanner;
        private readonly MetaImage _entityLogo;
        private readonly MetaImage _entitySuccessFooter;              
        private XmlFile _entityXml;

        public WebRebranding(string baseUrl, string cacheFolder, string entityName)
        {
            baseUrl.AgainstNullOrEmpty("baseUrl");
            cacheFolder.AgainstNullOrEmpty("cacheFolder");
            entityName.AgainstNullOrEmpty("entityName");

            // Example: entity "North Team", base URL B and cache folder C give the URL
            // B/North_Team and the cache folder C\North_Team.
            _entityNameWithoutSpaces = entityName.Replace(@" ", @"_");
            _entityUrl = baseUrl + @"/" + _entityNameWithoutSpaces;
            _cacheFolder = Path.Combine(cacheFolder, _entityNameWithoutSpaces);
            if (!Directory.Exists(_cacheFolder))
                Directory.CreateDirectory(_cacheFolder);

            _entityFailedFooter = new MetaImage(_entityUrl + @"/"+ FooterFailedName, Path.Combine(_cacheFolder, FooterFailedName));
            // Each Load overwrites this out value and nothing reads it.
            bool diagnostic ;
            _entityFailedFooter.Load(out diagnostic);
            _entitySuccessFooter = new MetaImage(_entityUrl + @"/" + FooterSuccessName, Path.Combine(_cacheFolder, FooterSuccessName));
            _entitySuccessFooter.Load(out diagnostic);
            _entityHomePageBanner = new MetaImage(_entityUrl + @"/" + HomepageBannerName, Path.Combine(_cacheFolder, HomepageBannerName));
            _entityHomePageBanner.Load(out diagnostic);
            _entityLogo = new MetaImage(_entityUrl +@"/" + LogoName, Path.Combine(_cacheFolder, LogoName));
            _entityLogo.Load(out diagnostic);
            // Downloaded from Desktop.ico but cached as RebrandedIco.ico, the path
            // ApplicationIconPath returns.
            _entityDesktopico = new MetaImage(_entityUrl + @"/" + DesktopIconName, Path.Combine(_cacheFolder, "RebrandedIco.ico"));
            _entityDesktopico.Load(out diagnostic);
        }

        public string ApplicationIconPath()
        {
            return _entityDesktopico.CachePath;
        }

        public MetaImage Logo()
        {
            return _entityLogo;
        }

        public MetaImage SuccessFooter()
        {
            return _entitySuccessFooter;
        }

        public MetaImage FailedFooter()
        {
            return _entityFailedFooter;
        }

        public MetaImage HomePageBanner()
        {
            return _entityHomePageBanner;
        }

        public string EmailReportsSender()
            => GetValue<string>("BackupReportsFromEmailAddress");

		public string ProductName()
            => GetValue<string>("ProductName");

        public string UpgradeUrl()
            => GetValue<string>("UpgradeUrl");

        public string OnlineBackupManagerUrl()
            => GetValue<string>("ServerSave", "OnlineBackupManagerUrl");

        public string MyAccountUrl()
            => GetValue<string>("MyAccountUrl");

        public string ContactUrl()
            => GetValue<string>("ContactUrl");

        /// <summary>
        /// Reloads the icon and prunes the cache folder's .ico files by the outcome. When Load
        /// reports removed, every cached icon is deleted, yet Load's path is still returned. When
        /// Load gives no path, the first cached icon, if any, is used. Otherwise every icon other
        /// than the returned path is deleted, compared case-insensitively.
        /// </summary>
        public string DesktopIconPath()
        {
            bool removed;
            string path = _entityDesktopico.Load(out removed);
            // Listed before any deletion, so the empty-path fallback picks from the files present
            // at this point.
            var files = Directory.GetFiles(_cacheFolder, "*.ico");
            if (removed)
            {
                //We will delete files because we did not get information from server
                foreach (var file in files)
                    System.IO.File.Delete(file);
            }
            else if (string.IsNullOrEmpty(path))
            {
                //We did not get a new path but we can have icon this file
                if (files.Length > 0)
                    path = files[0];
            }
            else
            {
                //Delete all other old icons
                foreach (var file in files)
                {
                    if (!string.Equals(file, path, StringComparison.OrdinalIgnoreCase))
                        System.IO.File.Delete(file);
                }
            }
            return path;
        }

        private T GetValue<T>(string elementName)
        {
            return EntityXml().GetValue<T>(elementName);
        }

        /// <summary>
        /// A call with one name binds to the overload above; this one serves two or more names, as
        /// in OnlineBackupManagerUrl.
        /// </summary>
        private T GetValue<T>(params string[] elementNames)
        {
            return EntityXml().GetValue<T>(elementNames);
        }        

        /// <summary>
        /// Loaded once and kept for the instance's life. LoadXml never returns null, so a failed
        /// load yields XmlFileNull and is not retried.
        /// </summary>
        private XmlFile EntityXml() => _entityXml ?? (_entityXml = LoadXml(_entityUrl, $@"{_entityNameWithoutSpaces}.xml"));

        /// <summary>
        /// Always downloads rebranding.xml under the entity URL but caches it by entity name, e.g.
        /// North_Team.xml. A successful download overwrites the cached copy. A 404 deletes it, so
        /// the result is XmlFileNull. Any other failure reads the existing cached copy.
        /// </summary>
        private XmlFile LoadXml(string baseUrl, string xmlFile)
        {
            var cachedXml = Path.Combine(_cacheFolder, xmlFile);
            bool notFound;
            var result = LoadXmlFromUrl(baseUrl + @"/" + RebrandingXml, out notFound);
            if (notFound) File.Delete(cachedXml);
            if (result == null) result = LoadXmlFromFile(cachedXml);
            else result.Save(cachedXml);

            return result ?? new XmlFileNull();
        }

        /// <summary>
        /// notFound is set only for an HTTP 404 response. Other status codes, responseless network
        /// failures, and any other exception, including one from RebrandingFile, are logged and
        /// return null with notFound false.
        /// </summary>
        private XmlFile LoadXmlFromUrl(string url, out bool notFound)
        {
            notFound = false;
            try
            {
                using (var wc = new WebClient())
                {
                    return new RebrandingFile(wc.DownloadString(url), RebrandingProduct.PC, Log);
                }
            }
            catch (WebException ex)
            {
                Log.Warn("Cannot load [{0}]; WebExceptionStatus=[{1}]; [{2}]", url, ex.Status, ex.Message);
                var resp = ex.Response as HttpWebResponse;
                if (resp == null) return null;
                Log.Warn("HttpStatusCode=[{0}]", resp.StatusCode);
                if (resp.StatusCode == HttpStatusCode.NotFound) notFound = true;
                return null;
            }
            catch (Exception ex)
            {
                Log.Warn("Cannot load [{0}]. {1}", url, ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns null when the cached file is missing, and also when reading or parsing it
        /// throws; only the second case is logged.
        /// </summary>
        private XmlFile LoadXmlFromFile(string path)
        {
            try
            {
                return File.Exists(path) ? new RebrandingFile(File.ReadAllText(path), RebrandingProduct.PC, Log) : null;
            }
            catch (Exception ex)
            {
                Log.Warn("Cannot load [{0}]. {1}", path, ex.Message);
                return null;
            }
        }

        public string LogoUrl()
        {
            return _entityLogo.Url;
        }
    }
}
