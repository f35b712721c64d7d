using System.Xml;

namespace Jalderia.Sdk.Rmb
{
    /// <summary>
    /// One file element of the wizard XML: the file name goes in the element text, the platform in
    /// an attribute.
    /// </summary>
    internal sealed class RmbWizardSupplementaryFile
    {
        private readonly string name;
        private readonly RmbWizardParameters.Platform platform;
        private readonly string onlyContents;
        private const string OnlyContentsOff = "off";

        internal RmbWizardSupplementaryFile(string name, RmbWizardParameters.Platform platform)
        {
            this.name = name;
            // only_contents is always written as "off"; no constructor sets another value.
            onlyContents = OnlyContentsOff;
            this.platform = platform;
        }

        /// <summary> Adds supplementary file to the xml root node</summary>
        /// <param name="xmlElement">A contents of file is added to the xml document which is build using xmlElement</param>
        /// <returns>Formed xml document</returns>
        internal XmlDocument AddSupplementaryFileXmlNode(XmlElement xmlElement)
        {
            // Created through the parent's owner document so the element can be appended to it.
            var xmlDoc = xmlElement.OwnerDocument;
            var element = CreateXmlElement(xmlDoc);
            xmlElement.AppendChild(element);
            return xmlDoc;
        }

        private XmlElement CreateXmlElement(XmlDocument xmlDocument)
        {
            var supplementaryFileNode = xmlDocument.CreateElement("file");

            supplementaryFileNode.SetAttribute("platform", platform.ToString().ToLower());
            supplementaryFileNode.SetAttribute("only_contents", onlyContents);
            supplementaryFileNode.InnerText = name;

            return supplementaryFileNode;
        }
    }
}
