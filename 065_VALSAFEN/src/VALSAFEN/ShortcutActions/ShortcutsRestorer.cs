/*
 * Moves the shortcut the installer left in the install folder to the all-users desktop and, when
 * config.xml in the common application data folder names a rebranded product, also renames and
 * re-icons the desktop and Start Menu shortcuts and updates the Add/Remove Programs entry. Run
 * drives every step. It reads ApplicationCaption from ValleLin.exe.config, then sets
 * _rebrandedDesktopIconName and _brandedIconPath, which the later helpers read, so those helpers
 * only work after Run has filled them. The icon comes from the matching Installer\Products
 * registry key, unless a brand subfolder whose xml ProductName matches supplies its own .ico. Each
 * file change is followed by a shell notification so Explorer views refresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Pinvoke;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Settings.Xml;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.ShortcutActions
{
    public class ShortcutsRestorer
    {
        #region External

        /// <summary>
        /// HWND_BROADCAST sends the message to every top-level window, and SMTO_ABORTIFHUNG lets
        /// SendMessageTimeout return without waiting on windows that are hung.
        /// </summary>
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private const int WM_SETTINGCHANGE = 0x001A;
        private const int SMTO_ABORTIFHUNG = 0x0002;

        /// <summary>
        /// Declares the user32 call that RefreshStartMenu uses, with lParam as a string so null can
        /// be passed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(
            IntPtr hWnd, int Msg, IntPtr wParam, string lParam,
            uint fuFlags, uint uTimeout, IntPtr lpdwResult);

        #endregion

        #region Fields

        private readonly ILog _log;

        private readonly string _appPath;
        /// <summary>
        /// Filled on first use by GetAppFolderInCommonApplicationDataFolder and then cached.
        /// </summary>
        private string _appCommonDataFolder;

        /// <summary>
        /// Backing cache for ValleLinConfig, so the config file is opened only once.
        /// </summary>
        private XmlFile _storageConfig;

        /// <summary>
        /// Set by Run from config.xml. It serves as the desktop link name, as a registry
        /// ProductName to match, and as the name a brand folder's xml must carry.
        /// </summary>
        private string _rebrandedDesktopIconName;
        private string _applicationCaptionEmbedded;
        /// <summary>
        /// Set by Run from the registry ProductIcon value and possibly replaced by a brand folder's
        /// .ico; it is written into every re-iconed shortcut.
        /// </summary>
        private string _brandedIconPath;

        #endregion

        #region Ctor

        /// <summary>
        /// Both arguments are required; appPath is the install folder searched for the installer's
        /// .lnk and for ValleLin.exe.config.
        /// </summary>
        public ShortcutsRestorer(string appPath, ILog log)
        {
            // An empty path is rejected with the same exception as null.
            if (string.IsNullOrEmpty(appPath))
                throw new ArgumentNullException("appPath");
            if (log == null)
                throw new ArgumentNullException("log");

            _log = log;
            _appPath = appPath;
        }

        #endregion

        public void Run()
        {
            _log.Debug("Going to restore shortcut from desktop");
            // The caption is the base name of the shortcuts and Start Menu folder the installer
            // created.
            _applicationCaptionEmbedded = ValleLinConfig.GetValue<string>("ApplicationCaption");
            // Only the first .lnk that GetFiles returns is handled.
            string shortcut =
                Directory.GetFiles(_appPath, "*.lnk").FirstOrDefault();

            if (string.IsNullOrEmpty(shortcut))
            {
                _log.Debug("No original icon founded. Exiting...");
                return;
            }

            // Without config.xml there is nothing to rebrand, so the shortcut is only moved.
            var xmlpath = Path.Combine(GetAppFolderInCommonApplicationDataFolder(), "config.xml");
            _log.Debug("Try to read config by path [{0}]", xmlpath);
            if(!File.Exists(xmlpath))
            {
                MoveToDesktop(shortcut);
                return;
            }

            _rebrandedDesktopIconName = GetRebrandedDesktopIconName(xmlpath);
            if (string.IsNullOrWhiteSpace(_rebrandedDesktopIconName))
            {
                MoveToDesktop(shortcut);
                return;
            }

            _brandedIconPath = GetCurrentProductIconPath();
            _log.Debug("_brandedIconPath: {0}", _brandedIconPath);
            // With no registry icon, Run stops here and the shortcut stays in the install folder.
            if (string.IsNullOrEmpty(_brandedIconPath)) return;

            //Another icon
            var fromBrandFolder = GetBrandedIconPathFormBrandFolder();
            _log.Debug("GetBrandedIconPathFormBrandFolder: {0}", fromBrandFolder);
            // A brand-folder icon takes precedence over the registry icon.
            if (!string.IsNullOrEmpty(fromBrandFolder)) _brandedIconPath = fromBrandFolder;

            try
            {
                // Renames the install-folder shortcut from the caption to the rebranded name and
                // sets its icon. Any existing desktop link with that name is then deleted, because
                // File.Move throws when the destination exists.
                ChangeShortcutIcon(_appPath, _applicationCaptionEmbedded, _rebrandedDesktopIconName);
                DeleteOldDesktopLink();
                // First throws InvalidOperationException if no .lnk is left; that is caught and
                // logged below.
                var lnkPaths = Directory.GetFiles(_appPath, "*.lnk").First();
                MoveToDesktop(lnkPaths);

                RefreshFolder(DesktopHelper.GetAllUsersDesktopFolderPath());

                //Rebrand Start Menu folder.
                var distrStartMenuFolder = Path.Combine(DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(), _applicationCaptionEmbedded);
                // The first call moves the Start Menu folder named after the rebranded name onto
                // the caption-named folder, replacing it. The second call only re-icons the
                // caption folder's shortcut, because source and target are the same. Example:
                // caption A and rebranded B give Programs\B moved to Programs\A, then A\A.lnk is
                // re-iconed.
                ChangeStartMenuShortcut(distrStartMenuFolder, Path.Combine(DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(), _rebrandedDesktopIconName));
                ChangeStartMenuShortcut(distrStartMenuFolder, Path.Combine(DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(), _applicationCaptionEmbedded));
                RebrandInRemoveProgramList();
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to set application shortcut.");
            }
        }

        /// <summary>
        /// folderPath is the source folder and startMenuFolderRebranded the target. A missing
        /// source makes the call a no-op.
        /// </summary>
        private void ChangeStartMenuShortcut(string startMenuFolderRebranded, string folderPath)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                    return;

                // Equal paths (ignoring case) mean nothing has to be moved.
                if (String.Compare(folderPath, startMenuFolderRebranded, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (Directory.Exists(startMenuFolderRebranded))
                    {
                        // The existing target is removed recursively because Directory.Move fails
                        // when the destination exists.
                        Directory.Delete(startMenuFolderRebranded, true);
                    }

                    Directory.Move(folderPath, startMenuFolderRebranded);
                }

                // Both name arguments are the caption, so the shortcut inside keeps the name
                // caption.lnk and only its icon changes.
                ChangeShortcutIcon(startMenuFolderRebranded, _applicationCaptionEmbedded, _applicationCaptionEmbedded);
                RefreshStartMenu();
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to set application shortcut in Start Menu.");
            }
        }

        private string GetRebrandedDesktopIconName(string configPath)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities while
                // loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(configPath);
                // The path matches a Config element at any depth, and only the first match is
                // used.
                var node = xmlDoc.SelectSingleNode("//Config/RebrandedDesktopIconName");
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to read config.xml by [{0}]", configPath);
            }
            // Returning empty, whether the node is missing or loading failed, makes Run fall back
            // to a plain move.
            return string.Empty;

        }

        private void DeleteOldDesktopLink()
        {
            // For example, rebranded name B gives <all-users desktop>\B.lnk.
            var oldLinkPath = Path.Combine(DesktopHelper.GetAllUsersDesktopFolderPath(), string.Format("{0}.lnk",_rebrandedDesktopIconName));
            _log.Debug("Try to find shortcut by path [{0}]",oldLinkPath);
            if (File.Exists(oldLinkPath)) File.Delete(oldLinkPath);
        }

        /// <summary>
        /// File.Move throws if the desktop already has a file with this name.
        /// </summary>
        private static void MoveToDesktop(string originalIconPath)
        {
            string destIconPath =
                Path.Combine(DesktopHelper.GetAllUsersDesktopFolderPath(),
                             Path.GetFileName(originalIconPath));

            File.Move(originalIconPath, destIconPath);

            RefreshFolder(DesktopHelper.GetAllUsersDesktopFolderPath());
        }

        /// <summary>
        /// Picks the source shortcut shortcutName.lnk, or caption.lnk if that file is missing,
        /// renames it to brandedProductName.lnk, sets its icon, and removes the leftovers. Example:
        /// folder F, shortcutName A, branded B: F\A.lnk is moved to F\B.lnk, re-iconed, and then
        /// the deletes of F\A.lnk find nothing.
        /// </summary>
        private void ChangeShortcutIcon(string folderPath, string shortcutName, string brandedProductName)
        {
            try
            {
                var shortcutPath = Path.Combine(folderPath, shortcutName + ".lnk");
                var distrPath = Path.Combine(folderPath, _applicationCaptionEmbedded + ".lnk");
                var neededShortcutPath = Path.Combine(folderPath, brandedProductName + ".lnk");

                if (!File.Exists(shortcutPath) && File.Exists(distrPath))
                {
                    shortcutPath = distrPath;
                }

                if (string.Compare(shortcutPath, neededShortcutPath, StringComparison.OrdinalIgnoreCase) != 0 &&
                    File.Exists(shortcutPath))
                {
                    // File.Delete does not throw for a missing file, so this only clears the way
                    // for File.Move.
                    File.Delete(neededShortcutPath);
                    File.Move(shortcutPath, neededShortcutPath);
                    RefreshFolder(folderPath);
                }

                var s = new Shortcut();
                s.Load(neededShortcutPath);
                s.IconPath = _brandedIconPath;
                s.Save(neededShortcutPath);
                s.Resolve();
                _log.Info("Application shortcut icon changed.");

                // Deletes each candidate path that differs from the final shortcut. Passing the
                // same path as the target keeps it.
                Action<string> removeOldShortcuts = oldShortcutPath =>
                    {
                        if (String.Compare(neededShortcutPath, oldShortcutPath, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            File.Delete(oldShortcutPath);
                        }
                    };

                removeOldShortcuts.Invoke(shortcutPath);
                removeOldShortcuts.Invoke(distrPath);

                RefreshFolder(folderPath);
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to set application shortcut icon.");
            }
        }

        private void RebrandInRemoveProgramList()
        {
            _log.Debug("RebrandInRemoveProgramList");
            try
            {
                var key = GetCurrentProductRegistryKey();

                if (key == null) return;

                // Writing the rebranded name keeps the key findable, because
                // GetCurrentProductRegistryKey matches either name.
                key.SetValue("ProductName", _rebrandedDesktopIconName);
                key.SetValue("ProductIcon", _brandedIconPath);
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to rename application in Add/Remove programs.");
            }
        }

        private string GetCurrentProductIconPath()
        {
            _log.Debug("GetCurrentProductIconPath");
            try
            {
                var key = GetCurrentProductRegistryKey();
                // A missing ProductIcon value yields null, which Run treats like empty and so
                // stops.
                return key != null ? (string)key.GetValue("ProductIcon") : string.Empty;
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to rename application in Add/Remove programs.");
            }
            return string.Empty;
        }

        private RegistryKey GetCurrentProductRegistryKey()
        {
            // Subkeys are opened writable so callers can SetValue on the returned key. The caller
            // owns the key that is returned.
            var products = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Products");

            foreach (var subkey in products.GetSubKeyNames())
            {
                var key = products.OpenSubKey(subkey, true);

                if (key == null)
                    continue;

                string productName = Convert.ToString(key.GetValue("ProductName"));

                // The first product whose ProductName equals either the rebranded name or the
                // caption wins, ignoring case, so it is found both before and after rebranding.
                if (String.Compare(productName, _rebrandedDesktopIconName, StringComparison.OrdinalIgnoreCase) == 0
                    ||
                    String.Compare(productName, _applicationCaptionEmbedded, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans each direct subfolder of the common app data folder. The first xml whose
        /// Rebranding/ProductName equals the rebranded name (invariant culture, ignoring case)
        /// selects that folder's icon.
        /// </summary>
        private string GetBrandedIconPathFormBrandFolder()
        {
            var canidateDirectoriesNames = Directory.GetDirectories(GetAppFolderInCommonApplicationDataFolder());
            foreach (var dir in canidateDirectoriesNames)
            {
                var files = Directory.GetFiles(dir, "*.xml");
                foreach (var file in files)
                {
                    try
                    {
                        var doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(file);
                        var node = doc.SelectSingleNode("//Rebranding/ProductName");
                        if (node != null && string.Compare(node.InnerText, _rebrandedDesktopIconName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Returns null if the folder has no .ico. If it has more than one,
                            // SingleOrDefault throws, the catch logs it, and the search goes on
                            // with the next file.
                            return Directory.GetFiles(dir, "*.ico").SingleOrDefault();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error(e, "Failed to read xml by [{0}]", file);
                    }
                }
            }
            return string.Empty;
        }

        #region Config Attrs

        private XmlFile ValleLinConfig
        {
            // Lazily creates the config reader for ValleLin.exe.config in the install folder and
            // reuses it.
            get{return _storageConfig ?? (_storageConfig = new AppConfigFile(Path.Combine(_appPath, "ValleLin.exe.config"), _log));}
        }

        #endregion

        /// <summary>
        /// The result is &lt;CommonApplicationData&gt;\&lt;ApplicationCaption&gt;, computed once
        /// and cached.
        /// </summary>
        private string GetAppFolderInCommonApplicationDataFolder()
        {
            if(string.IsNullOrEmpty(_appCommonDataFolder))
            {
                _appCommonDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                _appCommonDataFolder = Path.Combine(_appCommonDataFolder, ValleLinConfig.GetValue<string>("ApplicationCaption"));
            }
            return _appCommonDataFolder;
        }

        /// <summary>
        /// SHCNE_UPDATEDIR with a wide-string path tells the shell that this directory's contents
        /// changed.
        /// </summary>
        private static void RefreshFolder(string folderPath)
        {
            Win32Api.SHChangeNotify(
                (int)Win32Api.SHCNE.SHCNE_UPDATEDIR,
                (int)Win32Api.SHCNF.SHCNF_PATHW,
                folderPath,
                IntPtr.Zero);
        }

        private void RefreshStartMenu()
        {
            try
            {
                // Broadcasts WM_SETTINGCHANGE, waiting at most 100 ms per window, so the shell
                // picks up the Start Menu changes.
                SendMessageTimeout(HWND_BROADCAST, WM_SETTINGCHANGE, IntPtr.Zero, null,
                    SMTO_ABORTIFHUNG, 100, IntPtr.Zero);
            }
            catch (Exception e)
            {
                _log.Error(e, "Failed to RefreshStartMenu.");
            }
        }
    }
}
