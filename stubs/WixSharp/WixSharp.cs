// Stand-in for WixSharp (the WiX# library, not served here): the members that 060's installer
// generator calls. It keeps the project that 060 describes and writes it out as WiX source
// (.wxs) the way WixSharp does; compiling that source (candle/light) needs the Windows WiX
// tools, which this stand-in runs only when Compiler.WixLocation holds them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace WixSharp
{
    public delegate void XDocumentGeneratedDlgt(XDocument document);
    public delegate void XDocumentFormatedDlgt(ref string content);
    public delegate ActionResult CustomActionMethod(Session session);

    public enum Platform { x86, x64 }
    public enum InstallScope { perMachine, perUser }
    public enum Return { check, ignore, asyncNoWait, asyncWait }
    public enum When { Before, After }
    public enum Execute { immediate, deferred, rollback, commit, oncePerProcess, firstSequence, secondSequence }
    public enum WUI { WixUI_Common, WixUI_Minimal, WixUI_InstallDir, WixUI_FeatureTree, WixUI_Mondo }
    public enum UpgradeSchedule { afterInstallValidate, afterInstallInitialize, afterInstallExecute, afterInstallExecuteAgain, afterInstallFinalize }
    public enum ServiceSid { none, restricted, unrestricted }
    public enum FailureActionType { none, reboot, restart, runCommand }
    public enum SvcType { ownProcess, shareProcess, kernelDriver, systemDriver }

    public class WixObject
    {
    }

    public class Id
    {
        private readonly string _value;
        public Id(string id) { _value = id; }
        public override string ToString() => _value;
    }

    public class WixEntity : WixObject
    {
        private static int _lastId;
        private string _id;
        internal readonly List<string> XmlIncludes = new List<string>();

        public string Name { get; set; }

        public string Id
        {
            get => _id ?? (_id = GetType().Name + "_" + ++_lastId);
            set => _id = value;
        }

        public static void ResetIdGenerator() => _lastId = 0;

        public WixEntity AddXmlInclude(string xmlFile)
        {
            XmlIncludes.Add(xmlFile);
            return this;
        }

        internal static string ToWixId(string text) => new string(text.Select(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' ? c : '_').ToArray());

        internal void AddIncludes(XElement element)
        {
            foreach (string include in XmlIncludes)
                element.Add(new XProcessingInstruction("include", include));
        }
    }

    public class Condition
    {
        public static readonly Condition Always = new Condition("1");
        public static readonly Condition NOT_BeingRemoved = new Condition("NOT (REMOVE=\"ALL\")");
        private readonly string _value;
        public Condition(string value) { _value = value; }
        public override string ToString() => _value;
        public static implicit operator Condition(string value) => new Condition(value);
    }

    public class Step
    {
        public static readonly Step InstallInitialize = new Step("InstallInitialize");
        public static readonly Step InstallFinalize = new Step("InstallFinalize");
        private readonly string _value;
        public Step(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public class Sequence
    {
        public static readonly Sequence InstallExecuteSequence = new Sequence("InstallExecuteSequence");
        public static readonly Sequence InstallUISequence = new Sequence("InstallUISequence");
        private readonly string _value;
        public Sequence(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public class SvcEvent
    {
        public static readonly SvcEvent Install = new SvcEvent { Type = "install" };
        public static readonly SvcEvent InstallUninstall_Wait = new SvcEvent { Type = "both", Wait = true };
        public static readonly SvcEvent Uninstall_Wait = new SvcEvent { Type = "uninstall", Wait = true };
        public string Type { get; set; }
        public bool? Wait { get; set; }
    }

    public class Feature : WixEntity
    {
        public Feature(string name) { Name = name; Id = ToWixId(name); }
        public List<Feature> Children { get; } = new List<Feature>();
        public void Add(Feature feature) => Children.Add(feature);

        internal XElement ToXml()
        {
            var element = new XElement(Wix.Ns + "Feature", new XAttribute("Id", Id), new XAttribute("Title", Name), new XAttribute("Level", 1));
            AddIncludes(element);
            foreach (Feature child in Children)
                element.Add(child.ToXml());
            return element;
        }
    }

    public class Action : WixEntity
    {
        public Return Return { get; set; }
        public When When { get; set; }
        public Step Step { get; set; }
        public Condition Condition { get; set; }
        public Sequence Sequence { get; set; }
        public Execute Execute { get; set; }
        public bool? Impersonate { get; set; }
        public int? SequenceNumber { get; set; }
    }

    public class ManagedAction : Action
    {
        public ManagedAction(CustomActionMethod action, Return returnType, When when, Step step, Condition condition, Sequence sequence)
        {
            MethodName = action.Method.Name;
            ActionAssembly = action.Method.DeclaringType.Assembly.Location;
            Id = MethodName;
            Return = returnType;
            When = when;
            Step = step;
            Condition = condition;
            Sequence = sequence;
        }

        public string MethodName { get; }
        public string ActionAssembly { get; }
    }

    public class Binary : WixEntity
    {
        public Binary(Id id, string sourcePath) { Id = id.ToString(); Name = sourcePath; }
    }

    public class Property : WixEntity
    {
        public Property(string name, string value) { Name = name; Value = value; Id = name; }
        public string Value { get; set; }
    }

    public class RegValueProperty : Property
    {
        public RegValueProperty(string name, RegistryHive root, string key, string entryName, string defaultValue) : base(name, defaultValue)
        {
            Root = root;
            Key = key;
            EntryName = entryName;
        }

        public RegistryHive Root { get; }
        public string Key { get; }
        public string EntryName { get; }
    }

    public class RegValue : WixEntity
    {
        public RegValue(Feature feature, RegistryHive root, string key, string name, object value)
        {
            Feature = feature;
            Root = root;
            Key = key;
            Name = name;
            Value = value;
        }

        public Feature Feature { get; set; }
        public RegistryHive Root { get; set; }
        public string Key { get; set; }
        public object Value { get; set; }
    }

    public class LaunchCondition : WixEntity
    {
        public LaunchCondition(string value, string message) { Value = value; Message = message; }
        public string Value { get; }
        public string Message { get; }
    }

    public class MajorUpgrade
    {
        public bool AllowSameVersionUpgrades { get; set; }
        public bool AllowDowngrades { get; set; }
        public UpgradeSchedule Schedule { get; set; }
        public string DowngradeErrorMessage { get; set; }
    }

    public class ServiceInstaller : WixEntity
    {
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string DependsOn { get; set; }
        public SvcEvent StartOn { get; set; }
        public SvcEvent StopOn { get; set; }
        public SvcEvent RemoveOn { get; set; }
        public bool? DelayedAutoStart { get; set; }
        public ServiceSid? ServiceSid { get; set; }
        public FailureActionType FirstFailureActionType { get; set; }
        public FailureActionType SecondFailureActionType { get; set; }
        public FailureActionType ThirdFailureActionType { get; set; }
        public int? RestartServiceDelayInSeconds { get; set; }
        public int? ResetPeriodInDays { get; set; }
        public int? PreShutdownDelay { get; set; }
        public SvcType Type { get; set; }
        public string RebootMessage { get; set; }
    }

    public class FileShortcut : WixEntity
    {
        public FileShortcut(Id id, Feature feature, string name, string location)
        {
            Id = id.ToString();
            Feature = feature;
            Name = name;
            Location = location;
        }

        public Feature Feature { get; set; }
        public string Location { get; set; }
        public string IconFile { get; set; }
    }

    public class File : WixEntity
    {
        public File(string sourcePath) { Name = sourcePath; }
        public Feature Feature { get; set; }
        public List<FileShortcut> Shortcuts { get; } = new List<FileShortcut>();
        public ServiceInstaller ServiceInstaller { get; set; }
        public Condition Condition { get; set; }
        internal bool Permanent;
        public void AddShortcut(FileShortcut shortcut) => Shortcuts.Add(shortcut);
    }

    public class Dir : WixEntity
    {
        private readonly List<Dir> _dirs = new List<Dir>();
        private readonly List<File> _files = new List<File>();

        /// <summary>A path such as <c>%ProgramFiles%\App\Sub</c> becomes nested directories, as in WixSharp.</summary>
        public Dir(string targetPath, params WixEntity[] items)
        {
            string[] parts = (targetPath ?? string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            Name = parts.Length == 0 ? targetPath : parts[0];
            Dir current = this;
            foreach (string part in parts.Skip(1))
            {
                var sub = new Dir(part);
                current.AddDir(sub);
                current = sub;
            }
            foreach (WixEntity item in items)
            {
                if (item is Dir dir) current.AddDir(dir);
                else if (item is File file) current.AddFile(file);
            }
        }

        public bool IsInstallDir { get; set; }
        public Dir[] Dirs => _dirs.ToArray();
        public File[] Files => _files.ToArray();
        public Dir AddDir(Dir dir) { _dirs.Add(dir); return this; }
        public Dir AddFile(File file) { _files.Add(file); return this; }

        internal IEnumerable<Dir> AllDirs() => new[] { this }.Concat(_dirs.SelectMany(d => d.AllDirs()));
    }

    public class ProductInfo
    {
        public string Manufacturer { get; set; }
        public string HelpLink { get; set; }
        public string UrlInfoAbout { get; set; }
    }

    public class WixProject : WixEntity
    {
        public event XDocumentGeneratedDlgt WixSourceGenerated;
        public event XDocumentFormatedDlgt WixSourceFormated;

        internal void OnGenerated(XDocument document) => WixSourceGenerated?.Invoke(document);

        internal string OnFormated(string content)
        {
            WixSourceFormated?.Invoke(ref content);
            return content;
        }
    }

    public class Project : WixProject
    {
        private readonly List<Dir> _dirs = new List<Dir>();
        private readonly List<Action> _actions = new List<Action>();

        public Project(string name, params WixObject[] items)
        {
            Name = name;
            foreach (Dir dir in items.OfType<Dir>()) _dirs.Add(dir);
        }

        public Guid? GUID { get; set; }
        public Guid? UpgradeCode { get; set; }
        public Version Version { get; set; } = new Version(1, 0, 0, 0);
        public Platform? Platform { get; set; }
        public InstallScope? InstallScope { get; set; }
        public ProductInfo ControlPanelInfo { get; set; } = new ProductInfo();
        public string BannerImage { get; set; }
        public string BackgroundImage { get; set; }
        public string Language { get; set; } = "en-US";
        public string LocalizationFile { get; set; }
        public string LicenceFile { get; set; }
        public Binary[] Binaries { get; set; } = new Binary[0];
        public Property[] Properties { get; set; } = new Property[0];
        public RegValue[] RegValues { get; set; } = new RegValue[0];
        public Feature DefaultFeature { get; set; } = new Feature("Complete");
        public List<LaunchCondition> LaunchConditions { get; } = new List<LaunchCondition>();
        public WUI? UI { get; set; }
        public MajorUpgrade MajorUpgrade { get; set; }
        public Dir[] Dirs => _dirs.ToArray();
        public Dir[] AllDirs => _dirs.SelectMany(d => d.AllDirs()).ToArray();
        public Action[] Actions => _actions.ToArray();

        public Project AddDir(Dir dir) { _dirs.Add(dir); return this; }
        public Project AddAction(Action action) { _actions.Add(action); return this; }

        /// <summary>
        /// Writes the WiX source beside <paramref name="path"/> (.wxs) and compiles it into the MSI with
        /// candle and light when the WiX tools are at <see cref="Compiler.WixLocation"/>. Returns the MSI
        /// path, or null when it was not compiled.
        /// </summary>
        public string BuildMsi(string path)
        {
            string wxs = BuildWxs(Path.ChangeExtension(path, ".wxs"));
            return Compiler.CompileWxs(wxs, path) ? path : null;
        }

        public string BuildWxs(string path)
        {
            XDocument document = Wix.Generate(this);
            OnGenerated(document);
            System.IO.File.WriteAllText(path, OnFormated(document.ToString()));
            Console.WriteLine("WiX source: " + path);
            return path;
        }
    }

    public class ManagedProject : Project
    {
        public ManagedProject(string name, params WixObject[] items) : base(name, items) { }
        public ManagedUI ManagedUI { get; set; }
        public bool ValidateBackgroundImage { get; set; } = true;
    }

    public class ManagedDialogs : List<Type>
    {
        public new ManagedDialogs Add(Type dialog) { base.Add(dialog); return this; }
    }

    public class ManagedUI
    {
        public ManagedDialogs InstallDialogs { get; } = new ManagedDialogs();
        public ManagedDialogs ModifyDialogs { get; } = new ManagedDialogs();
    }

    /// <summary>The WixSharp managed dialogs are WinForms forms; here each stands as a marker type.</summary>
    public static class Dialogs
    {
        public static readonly Type Welcome = typeof(Dialogs);
        public static readonly Type Licence = typeof(Dialogs);
        public static readonly Type InstallDir = typeof(Dialogs);
        public static readonly Type Progress = typeof(Dialogs);
        public static readonly Type Exit = typeof(Dialogs);
        public static readonly Type MaintenanceType = typeof(Dialogs);
        public static readonly Type Features = typeof(Dialogs);
    }

    public static class Compiler
    {
        /// <summary>The WiX tools folder (candle, light, insignia); WIXSHARP_WIXDIR as in WixSharp.</summary>
        public static string WixLocation { get; set; } = Environment.GetEnvironmentVariable("WIXSHARP_WIXDIR") ?? string.Empty;
        public static string WixSdkLocation { get; set; } = Path.Combine(WixLocation, "sdk");
        public static List<string> TempFiles { get; } = new List<string>();

        internal static bool CompileWxs(string wxs, string msi)
        {
            string candle = Path.Combine(WixLocation, "candle.exe");
            string light = Path.Combine(WixLocation, "light.exe");
            if (!System.IO.File.Exists(candle) || !System.IO.File.Exists(light))
            {
                Console.WriteLine("WiX tools not found at '{0}': the source is not compiled.", WixLocation);
                return false;
            }
            string obj = Path.ChangeExtension(wxs, ".wixobj");
            return new ExternalTool { ExePath = candle, Arguments = $"\"{wxs}\" -out \"{obj}\"" }.ConsoleRun() == 0
                   && new ExternalTool { ExePath = light, Arguments = $"\"{obj}\" -ext WixUIExtension -out \"{msi}\"" }.ConsoleRun() == 0;
        }
    }

    public class ExternalTool
    {
        public string ExePath { get; set; }
        public string Arguments { get; set; }

        public int ConsoleRun()
        {
            var info = new ProcessStartInfo(ExePath, Arguments) { UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }

    public static class Utils
    {
        public static string PathCombine(string path1, string path2) => Path.Combine(path1 ?? string.Empty, path2);
    }

    public static class Extensions
    {
        public static string FormatWith(this string format, params object[] args) => string.Format(format, args);
        public static bool IsNotEmpty(this string value) => !string.IsNullOrEmpty(value);
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
        public static string PathGetFullPath(this string path) => Path.GetFullPath(path);
        public static string ToNoRevisionString(this Version version) => $"{version.Major}.{version.Minor}.{version.Build}";
        public static IEnumerable<XElement> FindAll(this XContainer container, string elementName) =>
            container.Descendants().Where(e => e.Name.LocalName == elementName);
    }

    /// <summary>Turns a project into WiX source (the WixSharp compiler's XML stage).</summary>
    internal static class Wix
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/wix/2006/wi";

        internal static XDocument Generate(Project project)
        {
            var product = new XElement(Ns + "Product",
                new XAttribute("Id", (project.GUID ?? Guid.NewGuid()).ToString().ToUpper()),
                new XAttribute("Name", project.Name),
                new XAttribute("Language", new CultureInfo(string.IsNullOrEmpty(project.Language) ? "en-US" : project.Language).LCID),
                new XAttribute("Version", project.Version),
                new XAttribute("Manufacturer", project.ControlPanelInfo.Manufacturer ?? string.Empty),
                new XAttribute("UpgradeCode", (project.UpgradeCode ?? Guid.Empty).ToString().ToUpper()));
            product.Add(new XElement(Ns + "Package", new XAttribute("InstallerVersion", 200), new XAttribute("Compressed", "yes"),
                new XAttribute("InstallScope", project.InstallScope ?? InstallScope.perMachine), new XAttribute("Platform", project.Platform ?? Platform.x86)));
            product.Add(new XElement(Ns + "Media", new XAttribute("Id", 1), new XAttribute("Cabinet", "cab1.cab"), new XAttribute("EmbedCab", "yes")));
            project.AddIncludes(product);

            foreach (Property property in project.Properties)
            {
                var element = new XElement(Ns + "Property", new XAttribute("Id", property.Name), new XAttribute("Value", property.Value ?? string.Empty));
                if (property is RegValueProperty reg)
                    element.Add(new XElement(Ns + "RegistrySearch", new XAttribute("Id", property.Name + "_RegSearch"), new XAttribute("Root", RootName(reg.Root)),
                        new XAttribute("Key", reg.Key), new XAttribute("Name", reg.EntryName), new XAttribute("Type", "raw")));
                product.Add(element);
            }
            if (project.ControlPanelInfo.HelpLink != null) product.Add(Prop("ARPHELPLINK", project.ControlPanelInfo.HelpLink));
            if (project.ControlPanelInfo.UrlInfoAbout != null) product.Add(Prop("ARPURLINFOABOUT", project.ControlPanelInfo.UrlInfoAbout));

            var features = new Dictionary<Feature, List<string>>();
            void Use(Feature feature, string componentId)
            {
                feature = feature ?? project.DefaultFeature;
                if (!features.ContainsKey(feature)) features[feature] = new List<string>();
                features[feature].Add(componentId);
            }

            var target = new XElement(Ns + "Directory", new XAttribute("Id", "TARGETDIR"), new XAttribute("Name", "SourceDir"));
            foreach (Dir dir in project.Dirs)
                target.Add(DirXml(dir, Use, product));
            var regComponents = new XElement(Ns + "Directory", new XAttribute("Id", "ProgramFilesFolder"));
            foreach (RegValue value in project.RegValues)
            {
                string componentId = "Registry." + WixEntity.ToWixId(value.Key + "." + value.Name);
                regComponents.Add(new XElement(Ns + "Component", new XAttribute("Id", componentId), new XAttribute("Guid", Guid.NewGuid()),
                    new XElement(Ns + "RegistryValue", new XAttribute("Root", RootName(value.Root)), new XAttribute("Key", value.Key),
                        new XAttribute("Name", value.Name), new XAttribute("Value", value.Value), new XAttribute("Type", "string"))));
                Use(value.Feature, componentId);
            }
            if (project.RegValues.Any()) target.Add(regComponents);
            product.Add(target);

            XElement defaultFeature = project.DefaultFeature.ToXml();
            foreach (XElement featureXml in new[] { defaultFeature }.Concat(defaultFeature.Descendants(Ns + "Feature")))
            {
                Feature feature = AllFeatures(project.DefaultFeature).First(f => f.Id == (string)featureXml.Attribute("Id"));
                if (features.TryGetValue(feature, out List<string> ids))
                    featureXml.Add(ids.Select(id => new XElement(Ns + "ComponentRef", new XAttribute("Id", id))));
            }
            foreach (KeyValuePair<Feature, List<string>> pair in features.Where(p => !AllFeatures(project.DefaultFeature).Contains(p.Key)))
                defaultFeature.Add(new XElement(Ns + "Feature", new XAttribute("Id", pair.Key.Id), new XAttribute("Title", pair.Key.Name), new XAttribute("Level", 1),
                    pair.Value.Select(id => new XElement(Ns + "ComponentRef", new XAttribute("Id", id)))));
            product.Add(defaultFeature);

            foreach (Binary binary in project.Binaries)
                product.Add(new XElement(Ns + "Binary", new XAttribute("Id", binary.Id), new XAttribute("SourceFile", binary.Name)));

            var sequence = new XElement(Ns + "InstallExecuteSequence");
            string caBinary = null;
            foreach (ManagedAction action in project.Actions.OfType<ManagedAction>())
            {
                if (caBinary == null)
                {
                    caBinary = Path.GetFileNameWithoutExtension(action.ActionAssembly) + "_CA";
                    product.Add(new XElement(Ns + "Binary", new XAttribute("Id", caBinary), new XAttribute("SourceFile", Path.ChangeExtension(action.ActionAssembly, ".CA.dll"))));
                }
                product.Add(new XElement(Ns + "CustomAction", new XAttribute("Id", action.Id), new XAttribute("BinaryKey", caBinary),
                    new XAttribute("DllEntry", action.MethodName), new XAttribute("Return", action.Return), new XAttribute("Execute", action.Execute),
                    new XAttribute("Impersonate", action.Impersonate ?? true ? "yes" : "no")));
                var custom = new XElement(Ns + "Custom", new XAttribute("Action", action.Id), action.Condition?.ToString() ?? "1");
                if (action.SequenceNumber.HasValue) custom.Add(new XAttribute("Sequence", action.SequenceNumber.Value));
                else custom.Add(new XAttribute(action.When.ToString(), action.Step.ToString()));
                sequence.Add(custom);
            }
            if (sequence.HasElements) product.Add(sequence);

            foreach (LaunchCondition condition in project.LaunchConditions)
                product.Add(new XElement(Ns + "Condition", new XAttribute("Message", condition.Message), new XCData(condition.Value)));
            if (project.MajorUpgrade != null)
                product.Add(new XElement(Ns + "MajorUpgrade", new XAttribute("AllowSameVersionUpgrades", project.MajorUpgrade.AllowSameVersionUpgrades ? "yes" : "no"),
                    new XAttribute("AllowDowngrades", project.MajorUpgrade.AllowDowngrades ? "yes" : "no"), new XAttribute("Schedule", project.MajorUpgrade.Schedule),
                    new XAttribute("DowngradeErrorMessage", project.MajorUpgrade.DowngradeErrorMessage)));
            if (project.UI.HasValue) product.Add(new XElement(Ns + "UIRef", new XAttribute("Id", project.UI.Value)));
            if (project.LicenceFile != null) product.Add(new XElement(Ns + "WixVariable", new XAttribute("Id", "WixUILicenseRtf"), new XAttribute("Value", project.LicenceFile)));
            if (project.BannerImage != null) product.Add(new XElement(Ns + "WixVariable", new XAttribute("Id", "WixUIBannerBmp"), new XAttribute("Value", project.BannerImage)));
            if (project.BackgroundImage != null) product.Add(new XElement(Ns + "WixVariable", new XAttribute("Id", "WixUIDialogBmp"), new XAttribute("Value", project.BackgroundImage)));

            return new XDocument(new XElement(Ns + "Wix", product));
        }

        private static IEnumerable<Feature> AllFeatures(Feature feature) => new[] { feature }.Concat(feature.Children.SelectMany(AllFeatures));

        private static XElement Prop(string id, string value) => new XElement(Ns + "Property", new XAttribute("Id", id), new XAttribute("Value", value));

        private static string RootName(RegistryHive hive) => hive == RegistryHive.LocalMachine ? "HKLM" : hive == RegistryHive.CurrentUser ? "HKCU" : hive == RegistryHive.ClassesRoot ? "HKCR" : "HKU";

        private static XElement DirXml(Dir dir, Action<Feature, string> use, XElement product)
        {
            string name = dir.Name.Trim('%');
            bool standard = dir.Name.StartsWith("%");
            string id = dir.IsInstallDir ? "INSTALLDIR" : standard ? name + "Folder" : dir.Id;
            var element = new XElement(Ns + "Directory", new XAttribute("Id", id));
            if (!standard) element.Add(new XAttribute("Name", dir.Name));
            dir.AddIncludes(element);
            foreach (File file in dir.Files)
            {
                string fileName = Path.GetFileName(file.Name);
                var fileXml = new XElement(Ns + "File", new XAttribute("Id", WixEntity.ToWixId(fileName)), new XAttribute("Source", file.Name));
                foreach (FileShortcut shortcut in file.Shortcuts)
                    fileXml.Add(new XElement(Ns + "Shortcut", new XAttribute("Id", shortcut.Id), new XAttribute("Name", shortcut.Name + ".lnk"),
                        new XAttribute("Directory", shortcut.Location.Replace("%", string.Empty).Replace("\\", ".")), new XAttribute("Advertise", "no")));
                var component = new XElement(Ns + "Component", new XAttribute("Id", "Component." + WixEntity.ToWixId(fileName) + "." + id), new XAttribute("Guid", Guid.NewGuid()), fileXml);
                if (file.Permanent) component.Add(new XAttribute("Permanent", "yes"));
                if (file.Condition != null) component.Add(new XElement(Ns + "Condition", file.Condition.ToString()));
                ServiceInstaller service = file.ServiceInstaller;
                if (service != null)
                {
                    component.Add(new XElement(Ns + "ServiceInstall", new XAttribute("Id", service.Name), new XAttribute("Name", service.Name),
                        new XAttribute("DisplayName", service.DisplayName ?? service.Name), new XAttribute("Description", service.Description ?? string.Empty),
                        new XAttribute("Type", service.Type), new XAttribute("Start", "auto"), new XAttribute("ErrorControl", "normal"),
                        (service.DependsOn ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(d => new XElement(Ns + "ServiceDependency", new XAttribute("Id", d)))));
                    component.Add(new XElement(Ns + "ServiceControl", new XAttribute("Id", service.Name), new XAttribute("Name", service.Name),
                        new XAttribute("Start", service.StartOn.Type), new XAttribute("Stop", service.StopOn.Type), new XAttribute("Remove", service.RemoveOn.Type),
                        new XAttribute("Wait", "yes")));
                }
                element.Add(component);
                use(file.Feature, (string)component.Attribute("Id"));
            }
            foreach (Dir sub in dir.Dirs)
                element.Add(DirXml(sub, use, product));
            return element;
        }
    }
}

namespace WixSharp.CommonTasks
{
    public static class Tasks
    {
        public static File SetComponentPermanent(this File file, bool isPermanent)
        {
            file.Permanent = isPermanent;
            return file;
        }
    }
}

namespace WixSharp.Controls
{
    internal static class NamespaceDoc { }
}

namespace WixSharp.Forms
{
    internal static class NamespaceDoc { }
}

namespace WixSharp.UI.Forms
{
    internal static class NamespaceDoc { }
}
