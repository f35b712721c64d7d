using System;
using System.Linq;
using System.Xml.Linq;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    public class MoveFileFiller : IProjectFiller
    {
        /// <summary>
        /// Only subscribes; the include is inserted later, when the WiX source is generated.
        /// </summary>
        public void Fill(Project project)
        {
            ((WixProject)project).WixSourceGenerated += project_WixSourceGenerated;
        }


        void project_WixSourceGenerated(XDocument document)
        {
            // First throws InvalidOperationException if no File element has Id "ValleLin.exe",
            // failing generation; the include is added to that file's parent element, beside it.
            document.FindAll("File")
                .First(item => (string)item.Attribute("Id") == "ValleLin.exe")
                .Parent.Add(new XProcessingInstruction("include", Paths.GetIncludeItem("MoveFile.wxi")));
        }
    }
}
