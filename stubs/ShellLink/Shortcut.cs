// Stands for the shell-link wrapper (IShellLink/IPersistFile, a Windows shell COM object) that
// 045's ShortcutsRebrander, 058's Build and 065's ShortcutsRestorer use to give a shortcut the
// branded icon. The shell is not here: Load reads the shortcut file, IconPath sets the icon, Save
// writes it back. An Internet shortcut (.url, an INI text) gets its IconFile/IconIndex entries;
// a binary .lnk is written back unchanged, as only the shell can change it. Resolve asks the
// shell to update the link target, which has nothing to do here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorbeVex.Client.Library.Core
{
    public class Shortcut
    {
        private byte[] _content = new byte[0];

        public string IconPath { get; set; }

        public void Load(string path)
        {
            _content = File.ReadAllBytes(path);
        }

        public void Save(string path)
        {
            if (!string.Equals(Path.GetExtension(path), ".url", StringComparison.OrdinalIgnoreCase) || IconPath == null)
            {
                File.WriteAllBytes(path, _content);
                return;
            }

            var lines = new List<string>(File.Exists(path) || _content.Length > 0
                ? System.Text.Encoding.UTF8.GetString(_content).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                : new string[0]);
            lines.RemoveAll(l => l.StartsWith("IconFile=", StringComparison.OrdinalIgnoreCase) || l.StartsWith("IconIndex=", StringComparison.OrdinalIgnoreCase));
            var section = lines.FindIndex(l => l.Trim().Equals("[InternetShortcut]", StringComparison.OrdinalIgnoreCase));
            if (section < 0)
            {
                lines.Insert(0, "[InternetShortcut]");
                section = 0;
            }
            lines.InsertRange(section + 1, new[] { "IconFile=" + IconPath, "IconIndex=0" });
            File.WriteAllText(path, string.Join("\r\n", lines.Where((l, i) => i < lines.Count - 1 || l.Length > 0)) + "\r\n");
        }

        public void Resolve()
        {
        }
    }
}
