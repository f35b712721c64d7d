/*
 * Keeps proxy settings as one lazily loaded instance per process, stored as XML in the common
 * application data folder. Instance calls Load under LockFlag, and ConvertToCurrentVersion moves
 * the stored user name and password into SecureString properties; the proxy is applied at once
 * only when ProxyEnable is set. Save protects the SecureString values into User and Password just
 * long enough to serialize them, then clears them. ApplyProxy sets WebRequest.DefaultWebProxy to
 * the configured proxy or, failing that, to the system proxy when it reroutes a probe URI. Reload
 * drops the cached instance so the next Instance call reads the file again.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Settings
{
    public class InternetSettings : Logged<InternetSettings>
    {
        private static readonly object LockFlag = new object();
        /// <summary>
        /// Random host used as a probe; when GetProxy hands back this same URI, the code treats the
        /// result as no proxy.
        /// </summary>
        private readonly Uri _nonexistentUri = new Uri($"https://{Guid.NewGuid()}.net");
        private const string FileName = "InternetSettings.xml";
        /// <summary>
        /// Written into the file by Save; ConvertToCurrentVersion only checks that the stored
        /// Version parses and never compares it with this value.
        /// </summary>
        private static readonly Version CurrentVersion = new Version(7, 7, 0);
        private static InternetSettings _instance;

        public bool ProxyEnable { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        [XmlIgnore]
        public SecureString SecureUser { get; set; }
        /// <summary>
        /// Holds the protected form only during Save's serialization or right after
        /// deserialization; both Save and ConvertToCurrentVersion set it back to null.
        /// </summary>
        public string Password { get; set; }
        [XmlIgnore]
        public SecureString SecurePassword { get; set; }
        /// <summary>
        /// A parsable value means User and Password in the file are protected; a missing or
        /// unparsable one means they are plain text.
        /// </summary>
        public string Version { get; set; }

        public void Save()
        {
            string filename = FilePath();
            if (String.IsNullOrEmpty(filename))
            {
                return;
            }

            // The writer is opened outside the try, so an exception while opening the file reaches
            // the caller; only protection and serialization errors are logged.
            using (TextWriter writer = new StreamWriter(filename))
            {
                try
                {
                    // When SecurePassword or SecureUser is null, null is what gets passed to
                    // Protect.
                    Password = ProtectString.Protect(SecurePassword?.ToInsecureString());
                    User =     ProtectString.Protect(SecureUser?.ToInsecureString());
                    Version = CurrentVersion.ToString();

                    // The SecureString properties are skipped by XmlIgnore, so only the protected
                    // strings reach the file.
                    XmlSerializers.Get(typeof(InternetSettings)).Serialize(writer, this);

                    // If serialization throws, these lines are skipped and the protected values
                    // stay in the properties.
                    Password = null;
                    User = null;
                }
                catch (Exception e)
                {
                    Log.Error(e, "Saving internet settings");
                }
            }
        }
        
        public void ApplyProxy()
        {
            IWebProxy proxy = CreateWebProxy();
            // Applies to every later WebRequest in the process, and becomes null when neither a
            // configured nor a rerouting system proxy exists.
            WebRequest.DefaultWebProxy = proxy;
            if (Log.IsInfoEnabled)
            {
                var sb = new StringBuilder();
                if (proxy == null)
                {
                    sb.Append("NULL");
                }
                else
                {
                    // A WebProxy exposes its address directly; any other proxy, such as the system
                    // one, is asked where it would send the probe URI.
                    Uri proxyUri = proxy is WebProxy webProxy ? webProxy.Address : proxy.GetProxy(_nonexistentUri);
                    // A result equal to the probe means the proxy would bypass it, so no host is
                    // logged.
                    if (proxyUri != null && proxyUri != _nonexistentUri)
                    {
                        sb.AppendFormat("{0}:{1}, ", proxyUri.Host, proxyUri.Port);
                    }

                    sb.AppendFormat("has credentials={0}", proxy.Credentials != null);
                }

                Log.Info("Proxy=[{0}]", sb);
            }
        }

        private IWebProxy CreateWebProxy()
        {
            // Monitor locks are reentrant, so this lock does not deadlock when ApplyProxy runs
            // inside the Instance getter's lock.
            lock (LockFlag)
            {
                IWebProxy proxy = null;

                // An enabled proxy with an empty Address falls through to the system proxy check
                // below.
                if (ProxyEnable && !string.IsNullOrEmpty(Address))
                {
                    proxy = new WebProxy(Address.Trim(), Port);
                    if (SecureUser != null)
                    {
                        proxy.Credentials = new NetworkCredential(SecureUser.ToInsecureString(), SecurePassword.ToInsecureString());
                    }
                }

                if (proxy == null)
                {
                    // The system proxy is kept only if it sends the probe somewhere else;
                    // otherwise null is returned.
                    IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
                    if (systemProxy.GetProxy(_nonexistentUri) != _nonexistentUri)
                    {
                        proxy = systemProxy;
                    }
                }

                return proxy;
            }
        }

        private static InternetSettings Load()
        {
            lock (LockFlag)
            {
                string filename = FilePath();
                InternetSettings settings = null;
                // A missing file gives a fresh default instance and is not written here.
                if (File.Exists(filename))
                {
                    try
                    {
                        using (TextReader writer = new StreamReader(filename))
                        {
                            settings = (InternetSettings)XmlSerializers.Get(typeof(InternetSettings)).Deserialize(writer);
                        }

                        // For an unversioned file this may call Save, which rewrites the file
                        // while LockFlag is still held.
                        ConvertToCurrentVersion(settings);
                    }
                    catch (Exception e)
                    {
                        StaticLog.Error(e, "Cannot load internet settings");
                        StaticLog.Info("Default internet settings created");
                    }
                }

                // settings stays null when reading or converting threw, so defaults are returned.
                return settings ?? new InternetSettings();
            }
        }

        private static void ConvertToCurrentVersion(InternetSettings internetSettings)
        {
            // No parsable Version means the file holds User and Password as plain text.
            if (!System.Version.TryParse(internetSettings.Version, out _))
            {
                // Nothing to convert; Version stays unset, so every later load takes this branch
                // again and the SecureString properties remain null.
                if (internetSettings.User.IsNullOrEmpty() && internetSettings.Password.IsNullOrEmpty())
                {
                    return;
                }

                // Save then writes these values in protected form with the current Version, so the
                // next load takes the else branch; Save also clears the plain strings.
                internetSettings.SecureUser = internetSettings.User.ToSecureString();
                internetSettings.SecurePassword = internetSettings.Password.ToSecureString();
                internetSettings.Save();
            }
            else
            {
                // Each stored string is unprotected, wrapped in a SecureString, and the string
                // form is dropped.
                internetSettings.SecurePassword = ProtectString.Unprotect(internetSettings.Password).ToSecureString();
                internetSettings.Password = null;

                internetSettings.SecureUser = ProtectString.Unprotect(internetSettings.User).ToSecureString();
                internetSettings.User = null;
            }
        }

        private static string FilePath()
        {
            return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, FileName);
        }

        public static void Reload()
        {
            lock (LockFlag)
            {
                // The proxy already set in WebRequest.DefaultWebProxy is left unchanged until
                // something calls ApplyProxy.
                _instance = null;
            }
        }
        
        public static InternetSettings Instance
        {
            get
            {
                lock (LockFlag)
                {
                    if (_instance == null)
                    {
                        _instance = Load();
                        // When ProxyEnable is false the default proxy is not touched here, so the
                        // system proxy fallback in CreateWebProxy is reached only through a direct
                        // ApplyProxy call.
                        if (_instance.ProxyEnable)
                        {
                            _instance.ApplyProxy();
                        }
                    }
                    return _instance;
                }
            }
        }
    }
}
