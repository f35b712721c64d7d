/*
 * Decides which footer link and image a client home page shows. LoadFooterRebrandInfo sends the
 * stored login and password to the client messaging service. When the service answers with footer
 * details, it checks whether the registry key named in them exists on this machine. An existing
 * key selects the positive link and success image, and a missing one selects the negative link and
 * fail image. Every failure path sets Enabled to false and returns false, leaving any earlier link
 * and image in place.
 */
using System;
using System.IO;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.ClientMessaging;
using VALSAFEN.Contracts.Pelnotia.Entity;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using CalnoNo;
using Global = VALSAFEN.Client.Core.Global;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Web;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Common;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace DorbeVex.Client.Library.Core
{
    public class GenericClientMessaging : ClientMessaging.IHomePageFooterProvider
    {
        #region Field(s)...

        public readonly Credentials Credentials;
        public string UserName;
        private string _password;
        private string _footerLink;
        private Image _footerImage;
        private bool _enabled;
        #endregion

        #region Constructor(s)...

        /// <summary>
        /// Copies the login and password out of the credentials once; because UserName is public
        /// and writable, whatever it holds at call time is what the next request sends.
        /// </summary>
        public GenericClientMessaging(Credentials credentials)
        {
            Credentials = credentials;
            UserName = credentials.Login;
            _password = credentials.Password;
        }

        #endregion

        #region Propert(y/ies)...

        public string FooterLink
        {
            get
            {
                return _footerLink;
            }
            set
            {
                _footerLink = value;
            }
        }

        public Image FooterImage
        {
            get { return _footerImage; }
            set { _footerImage = value; }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
           }
        }
            
        #endregion

        #region Method(s)...

        public bool LoadFooterRebrandInfo()
        {
            // The service channel lives only for this call and is disposed when the using block
            // ends, on every return path.
            using (var cm = WS.Init<IClientMessagingService>())
            {
                GetClientFooterDetailsResult result;

                try
                {
                    var client = cm.Channel;
                    var request = new GetClientFooterDetailsRequest { UserName = UserName, Password = _password };
                    result = client.GetClientFooterDetails(request);
                }
                catch (Exception ex)
                {
                    SysLog.Error(ex);
                    Enabled = false;
                    return false;
                }
                // A reply that arrives but is null or not Success disables the footer and is
                // logged at info level rather than as an error.
                if (result == null || result.Result != GetClientFooterDetailsResultEnum.Success)
                {
                    SysLog.Info("GetClientFooterDetailsResult is not Ok for IBuId {0} ", UserName);
                    Enabled = false;
                    return false;
                }
                var footerInfo = result.ClientFooterDetails;
                // Without a key there is nothing to test, so the footer is disabled even though
                // the service call succeeded.
                if (string.IsNullOrEmpty(footerInfo.RegistryKey))
                {
                    Enabled = false;
                    return false;
                }
                
                if (CheckRegistryKey(footerInfo.RegistryKey))
                {
                    FooterLink = footerInfo.PositiveLink;
                    FooterImage = Global.RebrandingHolder.SuccessImage().ToImage();
                }
                else
                {
                    FooterLink = footerInfo.NegativeLink;
                    FooterImage = Global.RebrandingHolder.FailImage().ToImage();
                }

                // The service can still switch the message off after a link and image have been
                // chosen, so true only means the details were loaded.
                Enabled = !footerInfo.IsMessageDisabled;
                return true;
            }
        }

        /// <summary>
        /// Returns true only if the key opens under one of the five hives named in the switch; an
        /// unrecognised hive or any exception gives false.
        /// </summary>
        private bool CheckRegistryKey(string key)
        {
            try
            {
                // Drops everything up to and including the first separator and uppercases the
                // rest, so "HKEY_CURRENT_USER\Software\Foo" gives "SOFTWARE\FOO". Registry lookups
                // ignore case, so only the string comparisons below are affected.
                var path = key.Substring(key.IndexOf(Path.DirectorySeparatorChar)+1).ToUpper();
                path = path.Replace(@"\??\", string.Empty, StringComparison.InvariantCultureIgnoreCase);
                var subKeyPath = path.StartsWith(@"\REGISTRY\") ? @"SOFTWARE" + path.Substring(path.IndexOf(Path.DirectorySeparatorChar)+1) : path;
                // The hive name is taken from the original, not uppercased, key, and the switch
                // compares it exactly, so "hkey_current_user\..." matches no case.
                var base_key = key.Split(Path.DirectorySeparatorChar)[0];
                switch (base_key)
                {
                    case @"HKEY_CLASSES_ROOT":
                        return Registry.ClassesRoot.OpenSubKey(path) != null;

                    case @"HKEY_CURRENT_USER":
                        return Registry.CurrentUser.OpenSubKey(path) != null;

                    case @"HKEY_LOCAL_MACHINE":
                        // Local machine is the only hive that also tries the alternate path built
                        // above.
                        return Registry.LocalMachine.OpenSubKey(path) != null || Registry.LocalMachine.OpenSubKey(subKeyPath) != null;

                    case @"HKEY_USERS":
                        return Registry.Users.OpenSubKey(path) != null;

                    case @"HKEY_CURRENT_CONFIG":
                        return Registry.CurrentConfig.OpenSubKey(path) != null;
                }
                
            }
            catch (Exception)
            {
                // Any exception while parsing or opening, such as access being denied, counts as
                // the key not existing.
                return false;
            }
                
            return false;
        }
       

        #endregion


    }
}
