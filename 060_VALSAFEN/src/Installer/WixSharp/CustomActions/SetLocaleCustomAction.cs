/*
 * Writes the chosen UI locale into config.xml in a given folder, as a deferred, impersonated
 * action before InstallFinalize that is skipped on removal. ApplyProperties picks the folder and
 * the locale from its arguments. RunInternal loads or creates the XML, sets a CurrentLocale
 * element and saves the file. The value "default", in any letter case, leaves the file untouched.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VALSAFEN.Installer.WixSharp.Tools;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class SetLocaleCustomAction : VALSAFENCustomAction
    {
        public const string DefaultLocaleString = "default";
        /// <summary>
        /// Marker for an unset command-line locale. A third argument equal to it, with this exact
        /// casing, is ignored.
        /// </summary>
        public const string CommandLineLocaleEmptyString = "Empty";

        private string _configXmlPath;
        private string _locale;

        public SetLocaleCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            if (string.Compare(_locale, DefaultLocaleString, StringComparison.OrdinalIgnoreCase) != 0)
            {
                Session.Log("Locale is not Default");

                XDocument document;
                if (File.Exists(_configXmlPath))
                {
                    Session.Log("Config.xml is exists. Loading...");
                    document = XDocument.Load(_configXmlPath);
                }
                else
                {
                    Session.Log("Config.xml is not exists. Creating...");
                    document = new XDocument();
                    document.Add(new XElement("Config"));
                }

                // Expects the root element to be the document's first node. That holds for a newly
                // created document and for files with no leading comment or processing
                // instruction.
                var config = (XElement) document.FirstNode;
                // Descendants searches every depth, so an existing CurrentLocale nested anywhere
                // is updated. A new one is added directly under the root.
                var currentLocaleNode = config.Descendants().FirstOrDefault(item => item.Name == "CurrentLocale");
                if (currentLocaleNode == null)
                {
                    Session.Log("Config.CurrentLocale is not exists. Creating...");
                    currentLocaleNode = new XElement("CurrentLocale");
                    config.Add(currentLocaleNode);
                }

                Session.Log("Set CurrentLocale = " + _locale);
                currentLocaleNode.Value = _locale;
                document.Save(_configXmlPath);
            }
        }

        protected override void ApplyProperties(params string[] properties)
        {
            // At least two arguments are needed: properties[0] is the folder of config.xml and
            // properties[1] the fallback locale.
            if (properties.Length < 2)
                throw new Exception(
                    $"Invalid arguments for {typeof(SetLocaleCustomAction).Name} Custom Action.");
            _configXmlPath = Path.Combine(properties[0], "config.xml");
            // The optional third argument wins when it is usable. ("C:\App", "en", "de") gives
            // "de", while ("C:\App", "en", "Empty") or ("C:\App", "en") gives "en".
            _locale = properties.Length > 2 &&
                      !properties[2].IsNullOrEmpty() &&
                      properties[2] != CommandLineLocaleEmptyString
                ? properties[2]
                : properties[1];
        }

        [CustomAction]
        public static ActionResult SetLocale(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new SetLocaleCustomAction(session);
                ca.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create()
        {
            var action = new ManagedAction(SetLocale, Return.ignore,
                When.Before, Step.InstallFinalize, Condition.NOT_BeingRemoved, Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 5799,
                Execute = Execute.deferred,
                Impersonate = true,
                Id = nameof(SetLocale)
            };
            return action;
        }
    }
}
