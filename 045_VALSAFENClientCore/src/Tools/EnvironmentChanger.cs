/*
 * Points the client at another deployment environment by rewriting appSettings entries in the
 * application config, then optionally restarts the service. For each known key, it makes sure an
 * add element with a value exists, seeding the listed default, and then replaces the environment
 * suffix of the value's first dot-separated label. The file is rewritten and settings are reloaded
 * before any restart; any exception is logged and reported as false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Tools
{
    public static class EnvironmentChanger
    {
        private const string LiveEnv = "live";
        private const string EmailRelayNode = "UrlEmailRelay";

        public static bool ChangeEnvironment(string envName, bool restartService = true)
        {
            try
            {
                var variables = new[]
                {
                    new EnvVariable("UrlInfiniscale", "https://secure-qa.backupvendor.example"),
                    new EnvVariable("UrlCentralManagement", "https://cm-qa.backupvendor.example"),
                    new EnvVariable("UrlRCHost", "https://rc-qa.offsitevendor.example:4849"),
                    new EnvVariable("UrlRebranding", "https://rebrands-qa.backupvendor.example/content"),
                    new EnvVariable("UrlMyAccountPage", "https://dashboard.offsitevendor.example/Account/LogIn?uid={username}&amp;kid={encryptpasswd}"),
                    new EnvVariable("UrlUpgrade", "https://ecommerce.backupvendor.example/cart/Upgrade/Upgrade.aspx?uid={username}&amp;kid={encryptpassword}&amp;bssize={backupsetsize}&amp;src={srccode}"),
                    new EnvVariable("UrlForgetPasswordPage", "https://dashboard.offsitevendor.example/ResetPassword"),
                    new EnvVariable("UrlSsoHost", "https://dashboard-qa.backupvendor.example"),
                    new EnvVariable("EnvironmentName", "env:-qa", true),
                };

                var xDoc = XElement.Load(new XmlNodeReader(ApplicationSettings.AppConfig.XmlDoc));
                var appSettingsNode = xDoc.Element("appSettings");
                // Without an appSettings element nothing is written, and the call reports false.
                if (appSettingsNode == null)
                    return false;

                foreach (var x in variables)
                    x.ChangeEnvironmentTo(appSettingsNode, envName);

                // Under live, the email relay key is removed rather than rewritten, so a live
                // config has no such entry.
                var emailRelayVar = new EnvVariable(EmailRelayNode, "http://emailrelay-qa.backupvendor.example");
                if (envName == LiveEnv)
                    emailRelayVar.RemoveIfExisted(appSettingsNode);
                else
                    emailRelayVar.ChangeEnvironmentTo(appSettingsNode, envName);

                // FileMode.Create truncates the existing config before saving, and Reload then
                // makes the new values visible in this process.
                using (var fs = new FileStream(ApplicationSettings.AppConfig.ConfigPath, FileMode.Create, FileAccess.Write))
                    xDoc.Save(fs);

                ApplicationSettings.Reload();

                if (restartService)
                    RestartService();

                return true;
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);
                return false;
            }
        }

        public static void RestartService()
        {
            try
            {
                // Stops the service through sc.exe, waits up to five seconds for that command plus
                // one more second, then issues the start command; failures are only logged as
                // warnings.
                var startInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "sc.exe")) {UseShellExecute = false, CreateNoWindow = true};
                startInfo.Arguments = "stop sagentservice";
                var p = Process.Start(startInfo);
                p?.WaitForExit(5000);

                Thread.Sleep(1000);

                startInfo.Arguments = "start sagentservice";
                Process.Start(startInfo);
                p?.WaitForExit(5000);
            }
            catch (Exception ex)
            {
                SysLog.Warn(ex);
            }
        }

        #region EnvVariable class

        private class EnvVariable
        {
            private readonly string _key;
            private readonly string _defaultValue;
            /// <summary>
            /// When set, the suffix is written even for live, so this value always ends in "-" plus
            /// the environment name.
            /// </summary>
            private readonly bool _preserveLive;

            public EnvVariable(string key, string defaultValue, bool preserveLive = false)
            {
                _key = key;
                _defaultValue = defaultValue;
                _preserveLive = preserveLive;
            }

            public void ChangeEnvironmentTo(XElement appSettingsNode, string envName)
            {
                var node = FindOrCreateNode(appSettingsNode);
                var attr = GetOrCreateAttribute(node, "value", _defaultValue);

                // Example: with the value "abc-qa.rest" and envName "dev", the first label is cut
                // at its first hyphen to "abc", becomes "abc-dev", and the result is
                // "abc-dev.rest"; for live, matched case-insensitively, it becomes "abc.rest". Any
                // further hyphen in that label is dropped too.
                var values = attr.Value.Split('.');
                values[0] = values[0].Split('-').First();

                if (_preserveLive || !envName.Equals(LiveEnv, StringComparison.OrdinalIgnoreCase))
                    values[0] = $"{values[0]}-{envName}";

                attr.Value = string.Join(".", values);
            }

            public void RemoveIfExisted(XElement appSettingsNode)
            {
                var node = FindNode(appSettingsNode);
                node?.Remove();
            }

            private XElement FindOrCreateNode(XElement element)
            {
                var node = FindNode(element);
                if (node == null)
                {
                    node = new XElement("add");
                    node.Add(new XAttribute("key", _key));
                    element.Add(node);
                }

                return node;
            }

            private XAttribute GetOrCreateAttribute(XElement element, string attributeName, string defaultValue)
            {
                var attr = element.Attribute(attributeName);
                if (attr == null)
                {
                    attr = new XAttribute(attributeName, defaultValue);
                    element.Add(attr);
                }

                return attr;
            }

            private XElement FindNode(XElement element)
            {
                // Matches add elements at any depth by key and returns only the first match, so
                // RemoveIfExisted removes at most one entry.
                return element.XPathSelectElement($"descendant::add[@key='{_key}']");
            }
        }

        #endregion
    }
}
