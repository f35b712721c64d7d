/*
 * Serializable, sequentially laid out item description holding a name, display text, a
 * string-keyed tag dictionary and an item count.
 */
using System;
using System.Runtime.InteropServices;

namespace Jalderia.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct JalderiaBackupItemInfo
    {
        public string name;
        public string text;
        public System.Collections.Generic.IDictionary<string, object> tag;
        public int itemCount;
    }
}
