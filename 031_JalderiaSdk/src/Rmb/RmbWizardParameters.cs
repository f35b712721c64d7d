/*
 * Collects the wizard's settings and renders them as an XML document. The document has a UTF-8
 * declaration and a bmb root whose attributes come from the string and boolean properties. Under
 * the root sits a supplementary_files child with one file element per supplementary file, followed
 * by one msi element per package. Entries are added through the SupplementaryFiles and Msi
 * getters, which return the live lists rather than copies.
 */
using System.Collections.Generic;
using System.Xml;

namespace Jalderia.Sdk.Rmb
{
    internal sealed class RmbWizardParameters
    {
        private const string RootNodeName = "bmb";
        private const string SupplementaryFilesRootNodeName = "supplementary_files";

        private readonly List<RmbWizardSupplementaryFile> supplementaryFiles = new List<RmbWizardSupplementaryFile>();
        private readonly List<RmbWizardMsiEntry> msiPackages = new List<RmbWizardMsiEntry>();

        internal string ImageStoragePath { get; set; }

        internal string MsiPath { get; set; }

        internal string DestinationPath { get; set; }

        internal string DestinationIso { get; set; }

        internal string DestinationWim { get; set; }

        internal string Locale { get; set; }

        internal bool HideMsiList { get; set; }

        internal string Iso { get; set; }

        internal string LogPath { get; set; }

        internal List<RmbWizardSupplementaryFile> SupplementaryFiles
        {
            get
            {
                return supplementaryFiles;
            }
        }

        internal List<RmbWizardMsiEntry> Msi
        {
            get
            {
                return msiPackages;
            }
        }

        internal enum Platform
        {
            X86,
            Amd64,
            All
        }

        /// <summary> Gets formed xml document for the RMB builder wizard</summary>
        /// <returns>The contents of xml document</returns>
        internal XmlDocument GetXmlConfig()
        {
            var xmlDoc = new XmlDocument();
            var declaration = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(declaration);
            var rootNode = CreateRootConfigXmlNode(xmlDoc);
            xmlDoc.AppendChild(rootNode);

            // The supplementary_files element is appended even when the list is empty, and it
            // always precedes the msi elements in document order.
            var supplementaryFilesNode = xmlDoc.CreateElement(SupplementaryFilesRootNodeName);
            rootNode.AppendChild(supplementaryFilesNode);
            foreach (var sup in SupplementaryFiles)
            {
                // Each entry returns the owner document of the node it was given, so reassigning
                // xmlDoc keeps the same document created above.
                xmlDoc = sup.AddSupplementaryFileXmlNode(supplementaryFilesNode);
            }

            foreach (var msi in Msi)
            {
                xmlDoc = msi.AddMsiEntryXmlNode(rootNode);
            }

            return xmlDoc;
        }

        private XmlElement CreateRootConfigXmlNode(XmlDocument xmlDocument)
        {
            var rootNode = xmlDocument.CreateElement(RootNodeName);

            rootNode.SetAttribute("image_storage", ImageStoragePath);
            rootNode.SetAttribute("msi_path", MsiPath);
            rootNode.SetAttribute("destination_path", DestinationPath);
            rootNode.SetAttribute("destination_iso", DestinationIso);
            rootNode.SetAttribute("destination_wim", DestinationWim);
            rootNode.SetAttribute("locale", Locale);
            // Written as lowercase true or false, unlike the yes/no values used by msi entries.
            rootNode.SetAttribute("hide_msi_list", HideMsiList.ToString().ToLower());
            rootNode.SetAttribute("iso", Iso);
            rootNode.SetAttribute("log_path", LogPath);

            return rootNode;
        }
    }
}
