/*
 * Turns initialisation settings into XML documents whose root element is rmb2-configuration. Both
 * builders create a fresh document with a UTF-8 declaration and append one element per setting in
 * a fixed order. GetXmlConfig emits the full set, while GetBaseXmlConfig leaves out the target,
 * target-name, log-file and saved-configuration elements. Enum values for platform and target type
 * are lower-cased, so Amd64 becomes "amd64" and Iso becomes type="iso".
 */
using System.Xml;

using Jalderia.Base.Rmb;

namespace Jalderia.Sdk.Rmb
{
    /// <summary>
    /// Plain settings holder: nothing is checked when properties are set, and values are read only
    /// when one of the XML builders runs.
    /// </summary>
    public sealed class RmbInitParameters
    {
        #region vars

        private const string RootNodeName = "rmb2-configuration";

        #endregion

        #region public props
        public RmbPlatform Platform { get; set; }
        public string ProductPath { get; set; }
        public RmbTargetType TargetType { get; set; }
        public string Target { get; set; }
        public string TargetName { get; set; }
        public string LogFile { get; set; }
        public bool InstallDotNet { get; set; }
        public RmbWaikSearchMode SearchForWaik { get; set; }
        public string LocaleWinpe { get; set; }
        public string WinpeFilesPath { get; set; }
        public string SavedCustomConfigurationName { get; set; }
        public string SavedCustomConfigurationPath { get; set; }

        #endregion
    
        #region private methods

        /// <summary>
        /// Reduced document containing only platform, product-path, InstallDotNetParam,
        /// SearchForWAIK, winpe_files_path and LocaleWINPE.
        /// </summary>
        internal XmlDocument GetBaseXmlConfig()
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(decl);

            XmlElement rootElem = doc.CreateElement(RootNodeName);
            doc.AppendChild(rootElem);

            XmlElement platformElem = doc.CreateElement("platform");
            platformElem.InnerText = Platform.ToString().ToLower();
            rootElem.AppendChild(platformElem);

            XmlElement productPathElem = doc.CreateElement("product-path");
            productPathElem.InnerText = ProductPath;
            rootElem.AppendChild(productPathElem);


            XmlElement installDotNetElem = doc.CreateElement("InstallDotNetParam");
            // The flag is written as "Yes" or "No", with a fixed ErrorLevel attribute of "error".
            installDotNetElem.InnerText = InstallDotNet ? "Yes" : "No";
            installDotNetElem.SetAttribute("ErrorLevel", "error");
            rootElem.AppendChild(installDotNetElem);

            XmlElement searchForWaikElem = doc.CreateElement("SearchForWAIK");
            // Unlike platform, the search mode's enum name keeps its original casing.
            searchForWaikElem.InnerText = SearchForWaik.ToString();
                rootElem.AppendChild(searchForWaikElem);

            XmlElement winpeFilesPathElem = doc.CreateElement("winpe_files_path");
            winpeFilesPathElem.InnerText = WinpeFilesPath;
            rootElem.AppendChild(winpeFilesPathElem);
            
            XmlElement localeWinpeElem = doc.CreateElement("LocaleWINPE");
            localeWinpeElem.InnerText = LocaleWinpe;
            rootElem.AppendChild(localeWinpeElem);

            return doc;
        }

        /// <summary>
        /// Full document, built separately from GetBaseXmlConfig, so a change to an element the two
        /// share has to be made in both.
        /// </summary>
        internal XmlDocument GetXmlConfig()
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(decl);

            XmlElement rootElem = doc.CreateElement(RootNodeName);
            doc.AppendChild(rootElem);

            XmlElement platformElem = doc.CreateElement("platform");
            platformElem.InnerText = Platform.ToString().ToLower();
            rootElem.AppendChild(platformElem);

            XmlElement productPathElem = doc.CreateElement("product-path");
            productPathElem.InnerText = ProductPath;
            rootElem.AppendChild(productPathElem);

            XmlElement targetElem = doc.CreateElement("target");
            targetElem.InnerText = Target;
            // The target folder is the element text and its kind is an attribute, e.g. a Documents
            // path with type="iso".
            targetElem.SetAttribute("type", TargetType.ToString().ToLower());
            rootElem.AppendChild(targetElem);

            XmlElement targetNameElem = doc.CreateElement("target-name");
            targetNameElem.InnerText = TargetName;
            rootElem.AppendChild(targetNameElem);

            XmlElement logFileElem = doc.CreateElement("log-file");
            logFileElem.InnerText = LogFile;
            rootElem.AppendChild(logFileElem);

            XmlElement installDotNetElem = doc.CreateElement("InstallDotNetParam");
            installDotNetElem.InnerText = InstallDotNet ? "Yes" : "No";
            installDotNetElem.SetAttribute("ErrorLevel", "error");
            rootElem.AppendChild(installDotNetElem);

            XmlElement searchForWaikElem = doc.CreateElement("SearchForWAIK");
            searchForWaikElem.InnerText = SearchForWaik.ToString();
            rootElem.AppendChild(searchForWaikElem);

            XmlElement winpeFilesPathElem = doc.CreateElement("winpe_files_path");
            winpeFilesPathElem.InnerText = WinpeFilesPath;
            rootElem.AppendChild(winpeFilesPathElem);

            XmlElement savedCustomConfigElem = doc.CreateElement("SavedCustomConfiguration");
            savedCustomConfigElem.InnerText = SavedCustomConfigurationPath;
            // The saved configuration's folder is the text and its name is the attribute, e.g. the
            // RMBStorage path with name="default" as set by GetRmbInitParams.
            savedCustomConfigElem.SetAttribute("name", SavedCustomConfigurationName);
            rootElem.AppendChild(savedCustomConfigElem);

            XmlElement localeWinpeElem = doc.CreateElement("LocaleWINPE");
            localeWinpeElem.InnerText = LocaleWinpe;
            rootElem.AppendChild(localeWinpeElem);

            return doc;
        }

        #endregion
    }
}
