/*
 * Renames and re-icons the application's desktop and Start Menu shortcuts, and its entries in the
 * installed-programs registry lists, to the branded name and icon chosen at construction. Apply
 * drives the whole process. It reads the saved config, whose RebrandedDesktopIconName holds the
 * name applied by the previous run, and uses that name and the embedded caption to find old
 * shortcuts and registry entries. Only afterwards does it store the new branded name back into the
 * config. ChangeShortcutIcon does the per-folder rename, icon update and cleanup, and shell
 * notifications make Explorer pick up the changes. Failures are logged at each level and not
 * rethrown.
 */
using Alphaleonis.Win32.Filesystem;
using Microsoft.Win32;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Settings.Rebranding;
using DorbeVex.Client.Library.Pinvoke;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.Core
{
    public class ShortcutsRebrander
    {
        /// <summary>
        /// Win32 SendMessageTimeout, declared with a string lParam so that a section name, or null,
        /// can be passed with WM_SETTINGCHANGE.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(
            IntPtr hWnd, int Msg,
            IntPtr wParam, string lParam,
            uint fuFlags, uint uTimeout, IntPtr lpdwResult);

        // "HWND_BROADCAST"
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        // Borrowed from WinUser.h
        const int WM_SETTINGCHANGE = 0x001A;
        /// <summary>
        /// With this flag SendMessageTimeout returns without waiting out the timeout when a
        /// receiving thread appears to be hung.
        /// </summary>
        const int SMTO_ABORTIFHUNG = 0x0002;

        /// <summary>
        /// Icon file written into every shortcut and registry entry this class touches.
        /// </summary>
        private readonly string _brandedIconPath;
        private readonly string _brandedProductName;

        public ShortcutsRebrander(IRebranding rebranding)
        {
            _brandedIconPath = rebranding.DesktopIconPath();
            // A whitespace-only path counts as missing here, whereas the product name below falls
            // back only on null, so an empty product name is kept as is.
            _brandedIconPath = string.IsNullOrWhiteSpace(_brandedIconPath)
                ? Global.RebrandingHolder.DesktopIconPathEmbedded : _brandedIconPath;

            _brandedProductName = rebranding.ProductName() ?? ApplicationSettings.ApplicationCaptionEmbedded;
        }

        /// <summary>
        /// Order matters: the desktop, Start Menu and registry steps all search for
        /// config.RebrandedDesktopIconName, the name from the previous run, so the config receives
        /// the new name only after they have run.
        /// </summary>
        public void Apply()
        {
            using var op = this.Operation();
            var configProvider = new ConfigProvider();
            var config = configProvider.LoadConfig();

            try
            {
                var allUsersDesktop = DesktopHelper.GetAllUsersDesktopFolderPath();
                // On the all-users desktop, the shortcut named by the previous branded name (or,
                // failing that, by the embedded caption) becomes a shortcut named by the current
                // branded name.
                ChangeShortcutIcon(allUsersDesktop, config.RebrandedDesktopIconName);

                // The Start Menu folder ends up named by the embedded caption, not by the branded
                // name; only the icon of its shortcut changes.
                var startMenuFolderRebranded = Path.Combine(
                    DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(),
                    ApplicationSettings.ApplicationCaptionEmbedded);

                // Moves a candidate folder to the caption-named path when it is a different
                // folder, replacing any folder already there, then updates the caption-named
                // shortcut inside it and broadcasts a settings change. A missing folder is
                // skipped. Errors are logged without stopping the other call.
                void ChangeStartMenuShortcut(string folderPath)
                {
                    try
                    {
                        if (Directory.Exists(folderPath))
                        {
                            // A case-insensitive match means the folder is already at the target
                            // path, so the move is skipped.
                            if (string.Compare(folderPath, startMenuFolderRebranded, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                if (Directory.Exists(startMenuFolderRebranded))
                                {
                                    // The recursive delete frees the destination for
                                    // Directory.Move, so the contents of the existing caption
                                    // folder are lost.
                                    Directory.Delete(startMenuFolderRebranded, true);
                                }

                                Directory.Move(folderPath, startMenuFolderRebranded);
                            }

                            // Passing the caption as both names keeps the shortcut's file name
                            // unchanged and only swaps its icon.
                            ChangeShortcutIcon(startMenuFolderRebranded, ApplicationSettings.ApplicationCaptionEmbedded, ApplicationSettings.ApplicationCaptionEmbedded);
                            RefreshStartMenu();
                        }
                    }
                    catch (Exception ex)
                    {
                        op.Error(ex, "Failed to set application shortcut in Start Menu.");
                    }
                }

                // First call uses the previous branded folder name, second uses the caption. For
                // example, with a previous name "Brand A", the "Brand A" folder is moved to the
                // caption path, and the second call finds it already in place and only re-applies
                // the icon.
                ChangeStartMenuShortcut(Path.Combine(DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(), config.RebrandedDesktopIconName));
                ChangeStartMenuShortcut(Path.Combine(DesktopHelper.GetAllUsersStartMenuProgramsFolderPath(), ApplicationSettings.ApplicationCaptionEmbedded));

                // Runs while the config still holds the previous name, which the registry search
                // matches on.
                RebrandInRemoveProgramList(config);

                config.ReloadIfModified();
                // From here on the next run treats this name as the old one to look for.
                config.RebrandedDesktopIconName = _brandedProductName;
                config.Save();
                // Runs ie4uinit.exe -show from the system directory and waits at most 3000 ms; the
                // process is left running if it takes longer.
                Process.Start(Path.Combine(Environment.SystemDirectory, "ie4uinit.exe"), "-show").WaitForExit(3000);

                // Copy branded icon
                if (_brandedIconPath == Global.RebrandingHolder.ApplicationRebrandedIconPath)
                {
                    // When the branded icon already is the target file, the copy would be onto
                    // itself, so Apply ends here, after the config has been saved.
                    return;
                }

                try
                {
                    // Overwrites any earlier copy; if this fails, only the icon copy is lost,
                    // since everything before it has already run.
                    File.Copy(_brandedIconPath, Global.RebrandingHolder.ApplicationRebrandedIconPath, true);
                }
                catch (Exception ex)
                {
                    op.Error(ex, "Can't copy rebranded icon. Using generic");
                }
            }
            catch (Exception ex)
            {
                op.Error(ex, "Failed to set application shortcut.");
            }
        }

        /// <summary>
        /// Broadcasts WM_SETTINGCHANGE with no section name to all top-level windows, waiting up to
        /// 100 ms per window; the result is ignored.
        /// </summary>
        private static void RefreshStartMenu()
        {
            try
            {
                SendMessageTimeout(HWND_BROADCAST, WM_SETTINGCHANGE, IntPtr.Zero, null, SMTO_ABORTIFHUNG, 100, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Failed to RefreshStartMenu.");
            }
        }
        /// <summary>
        /// Tells the shell that the folder's contents changed, with the path passed as a wide
        /// string, so views of that folder refresh.
        /// </summary>
        private static void RefreshFolder(string folderPath)
        {
            Win32Api.SHChangeNotify((int)Win32Api.SHCNE.SHCNE_UPDATEDIR, (int)Win32Api.SHCNF.SHCNF_PATHW, folderPath, IntPtr.Zero);
        }

        /// <summary>
        /// Ensures that folderPath holds a shortcut named brandedProductName (by default the
        /// current branded name) with the branded icon. The source is shortcutName.lnk, or
        /// caption.lnk when the first is missing. It is renamed to the needed name, replacing any
        /// file already there, and both candidate sources are then deleted unless one of them is
        /// the needed file.
        /// </summary>
        private void ChangeShortcutIcon(string folderPath, string shortcutName, string brandedProductName = null)
        {
            try
            {
                if (brandedProductName == null)
                    brandedProductName = _brandedProductName;

                var oldShortcutPath = Path.Combine(folderPath, shortcutName + ".lnk");
                var oldShortcutPath2 = Path.Combine(folderPath, ApplicationSettings.ApplicationCaptionEmbedded + ".lnk");
                var neededShortcutPath = Path.Combine(folderPath, brandedProductName + ".lnk");
                if (!File.Exists(oldShortcutPath) && File.Exists(oldShortcutPath2))
                {
                    oldShortcutPath = oldShortcutPath2;
                }
                // Example: shortcutName "Old" and branded name "New" move Old.lnk to New.lnk. When
                // the old and needed paths differ only in case, no move happens.
                if (string.Compare(oldShortcutPath, neededShortcutPath, StringComparison.OrdinalIgnoreCase) != 0 && File.Exists(oldShortcutPath))
                {
                    File.Delete(neededShortcutPath);
                    File.Move(oldShortcutPath, neededShortcutPath);
                    RefreshFolder(folderPath);
                }
                // Runs even when no rename took place, so a shortcut that already has the right
                // name still gets its icon updated.
                var shortcut = new Shortcut();
                shortcut.Load(neededShortcutPath);
                shortcut.IconPath = _brandedIconPath;
                shortcut.Save(neededShortcutPath);
                shortcut.Resolve();
                SysLog.Info("Application shortcut icon changed.");

                // Keeps the shortcut just saved from being deleted when a source path equals the
                // needed path, compared case-insensitively.
                Action<string> delete = path =>
                {
                    if (string.Compare(neededShortcutPath, path, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        File.Delete(path);
                    }
                };

                delete(oldShortcutPath);
                delete(oldShortcutPath2);
                RefreshFolder(folderPath);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Failed to set application shortcut icon.");
            }
        }

        /// <summary>
        /// MSI registrations first, then uninstall entries; each pass catches its own errors, so a
        /// failure in one does not skip the other.
        /// </summary>
        private void RebrandInRemoveProgramList(Config config)
        {
            using (this.Operation())
            {
                RebrandInRemoveProgramListMSI(config);
                RebrandInRemoveProgramListBundle(config);
            }
        }

        /// <summary>
        /// Searches the per-machine Windows Installer product registrations for a ProductName equal
        /// to the previous branded name or to the caption, ignoring case. Only the first match gets
        /// its name and icon rewritten, because the loop breaks there.
        /// </summary>
        private void RebrandInRemoveProgramListMSI(Config config)
        {
            using var op = this.Operation();
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Products");
                foreach (string kName in key.GetSubKeyNames())
                {
                    RegistryKey subKey = key.OpenSubKey(kName, true);
                    if (subKey != null)
                    {
                        string productName = Convert.ToString(subKey.GetValue("ProductName"));
                        if (string.Compare(productName, config.RebrandedDesktopIconName, StringComparison.OrdinalIgnoreCase) == 0
                            || string.Compare(productName, ApplicationSettings.ApplicationCaptionEmbedded, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            subKey.SetValue("ProductName", _brandedProductName);
                            subKey.SetValue("ProductIcon", _brandedIconPath);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Failed to rename application in Add/Remove programs.");
                op.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Unlike the MSI pass, this updates every matching Uninstall entry in the 32-bit registry
        /// view. Only entries with both a DisplayName and a DisplayIcon value are considered, with
        /// the value names matched exactly and case-sensitively. The count only decides whether a
        /// not-found message is logged.
        /// </summary>
        private void RebrandInRemoveProgramListBundle(Config config)
        {
            using var op = this.Operation();
            try
            {
                var found = 0;
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    RegistryKey inst = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\");

                    foreach (string productKeyName in inst.GetSubKeyNames())
                    {
                        RegistryKey productKey = inst.OpenSubKey(productKeyName, true);
                        if (productKey != null)
                        {
                            string[] valueNames = productKey.GetValueNames();

                            if (valueNames.Contains("DisplayName") && valueNames.Contains("DisplayIcon"))
                            {
                                string displayName = Convert.ToString(productKey.GetValue("DisplayName"));
                                if (!string.IsNullOrEmpty(displayName))
                                {
                                    if (string.Compare(displayName, config.RebrandedDesktopIconName, StringComparison.OrdinalIgnoreCase) == 0
                                        || string.Compare(displayName, ApplicationSettings.ApplicationCaptionEmbedded, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        found++;
                                        op.Info("{0} contains generic AppName. Rebranding to {1}...".F(productKey.Name.EscapeCharsForFormatting(), _brandedProductName));
                                        productKey.SetValue("DisplayName", _brandedProductName);
                                        productKey.SetValue("DisplayIcon", _brandedIconPath);
                                    }
                                }
                            }
                        }
                    }
                }
                if (found == 0)
                {
                    op.Info("Could not found generic AppName ({0})".F(ApplicationSettings.ApplicationCaptionEmbedded));
                }
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "Failed to rename application in Add/Remove programs.");
                op.Error(ex, ex.Message);
            }
        }
    }
}
