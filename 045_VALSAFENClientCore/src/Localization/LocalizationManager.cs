using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Localization
{
    /// <summary>
    /// The application's language. The culture chosen in the options is kept in the common
    /// application data folder, so that the service and every program use the same one. The
    /// languages offered are English (the neutral resources) and each culture that the application
    /// folder holds satellite resources for.
    /// </summary>
    public static class LocalizationManager
    {
        private const string CultureFileName = "culture";

        private static readonly CultureInfo NeutralCulture = CultureInfo.GetCultureInfo("en");

        private static string CultureFile => Path.Combine(ApplicationSettings.CommonApplicationDataFolder, CultureFileName);

        public static IEnumerable<CultureInfo> GetAvailableAppCultures()
        {
            var cultures = new List<CultureInfo> { NeutralCulture };
            if (!Directory.Exists(ApplicationSettings.ApplicationFolder))
                return cultures;

            foreach (var folder in Directory.GetDirectories(ApplicationSettings.ApplicationFolder))
            {
                if (!Directory.EnumerateFiles(folder, "*.resources.dll").Any())
                    continue;
                try
                {
                    var culture = CultureInfo.GetCultureInfo(Path.GetFileName(folder));
                    if (!cultures.Contains(culture))
                        cultures.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                    // A folder named like no culture holds no language.
                }
            }
            return cultures;
        }

        /// <summary>
        /// The saved culture; with none saved, the system's language when the application has it,
        /// else English.
        /// </summary>
        public static CultureInfo GetApplicationCulture()
        {
            var file = CultureFile;
            if (File.Exists(file))
            {
                var name = File.ReadAllText(file).Trim();
                if (name.Length > 0)
                    return CultureInfo.GetCultureInfo(name);
            }

            var available = GetAvailableAppCultures().ToList();
            var system = CultureInfo.InstalledUICulture;
            if (available.Contains(system))
                return system;
            return available.Contains(system.Parent) ? system.Parent : NeutralCulture;
        }

        public static void SaveApplicationCulture(CultureInfo culture)
        {
            Directory.CreateDirectory(ApplicationSettings.CommonApplicationDataFolder);
            File.WriteAllText(CultureFile, culture.Name);
        }

        public static void SetAppCultureToCurrentThread()
        {
            var culture = GetApplicationCulture();
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
