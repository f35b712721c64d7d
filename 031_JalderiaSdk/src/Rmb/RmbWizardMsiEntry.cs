/*
 * Holds one package entry for the wizard config and writes it as an <msi> element whose attributes
 * carry the name, yes/no values for copy_all and retain_dir_structure, and the lowercased
 * platform.
 */
using System.Xml;

namespace Jalderia.Sdk.Rmb
{
    internal sealed class RmbWizardMsiEntry
    {
        private readonly string name;
        private readonly bool copyAll;
        private readonly bool retainDirStructure;
        private readonly RmbWizardParameters.Platform platform;

        internal RmbWizardMsiEntry(string name, bool copyAll, bool retainDirStructure, RmbWizardParameters.Platform platform)
        {
            this.name = name;
            this.copyAll = copyAll;
            this.retainDirStructure = retainDirStructure;
            this.platform = platform;
        }

        /// <summary> Adds msi entry to the xml root node</summary>
        /// <param name="xmlElement">An entry is added to the xml document which is build using xmlElement</param>
        /// <returns>Formed xml document</returns>
        internal XmlDocument AddMsiEntryXmlNode(XmlElement xmlElement)
        {
            // The element is created from the parent's own document because XmlNode.AppendChild
            // rejects nodes from another document; the returned document is that same owner.
            var xmlDoc = xmlElement.OwnerDocument;
            var element = CreateXmlElement(xmlDoc);
            xmlElement.AppendChild(element);
            return xmlDoc;
        }

        private XmlElement CreateXmlElement(XmlDocument xmlDocument)
        {
            var msiNode = xmlDocument.CreateElement("msi");
            
            msiNode.SetAttribute("name", name);
            msiNode.SetAttribute("copy_all", copyAll ? "yes" : "no");
            msiNode.SetAttribute("retain_dir_structure", retainDirStructure ? "yes" : "no");
            // Platform values are written as x86, amd64 or all.
            msiNode.SetAttribute("platform", platform.ToString().ToLower());
            
            return msiNode;
        }
    }
}
