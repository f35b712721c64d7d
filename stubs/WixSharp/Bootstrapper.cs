// Stand-in for WixSharp.Bootstrapper (WixSharp's Burn bundle support, not served here): the
// members that 060's InstallerCreator.BuildAll calls. It writes the bundle's WiX source; compiling
// it into the setup exe needs the Windows WiX tools (candle/light at Compiler.WixLocation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WixSharp.Bootstrapper
{
    public class ChainItem : WixEntity
    {
    }

    public class MsiPackage : ChainItem
    {
        public MsiPackage(string path) { Name = path; }
        public string InstallCondition { get; set; }
    }

    public class ManagedBootstrapperApplication
    {
        public ManagedBootstrapperApplication(string appAssembly) { AppAssembly = appAssembly; }
        public string AppAssembly { get; }
    }

    public class Bundle : WixProject
    {
        public Bundle(string name, params ChainItem[] items)
        {
            Name = name;
            Chain.AddRange(items);
        }

        public List<ChainItem> Chain { get; } = new List<ChainItem>();
        public string Language { get; set; } = "en-US";
        public Version Version { get; set; } = new Version(1, 0, 0, 0);
        public string Manufacturer { get; set; }
        public Guid UpgradeCode { get; set; }
        public ManagedBootstrapperApplication Application { get; set; }

        /// <summary>Writes the bundle source (.wxs) and compiles it when the WiX tools are there; returns the exe path, or null.</summary>
        public string Build(string path)
        {
            XNamespace ns = "http://schemas.microsoft.com/wix/2006/wi";
            var bundle = new XElement(ns + "Bundle", new XAttribute("Name", Name), new XAttribute("Version", Version),
                new XAttribute("Manufacturer", Manufacturer ?? string.Empty), new XAttribute("UpgradeCode", UpgradeCode.ToString().ToUpper()),
                new XElement(ns + "BootstrapperApplicationRef", new XAttribute("Id", "ManagedBootstrapperApplicationHost"),
                    new XElement(ns + "Payload", new XAttribute("SourceFile", Application?.AppAssembly ?? string.Empty))),
                new XElement(ns + "Chain", Chain.OfType<MsiPackage>().Select(p => new XElement(ns + "MsiPackage",
                    new XAttribute("SourceFile", p.Name), new XAttribute("InstallCondition", p.InstallCondition ?? "1")))));
            var document = new XDocument(new XElement(ns + "Wix", bundle));
            OnGenerated(document);
            string wxs = Path.ChangeExtension(path, ".wxs");
            System.IO.File.WriteAllText(wxs, OnFormated(document.ToString()));
            Console.WriteLine("WiX source: " + wxs);
            return Compiler.CompileWxs(wxs, path) ? path : null;
        }
    }
}
