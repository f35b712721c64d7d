/*
 * Writes the AlphaFS.dll bytes held in Resources into the application's base directory, only when
 * no file of that name already exists there.
 */
using System;
using DorbeVex.Common.Tools;

namespace DorbeVex.Common.Tools
{
    public static class AlphaFSResolver
    {
        public static void Resolve()
        {
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlphaFS.dll");
            if (!System.IO.File.Exists(path))
            {
                System.IO.File.WriteAllBytes(path, Resources.AlphaFS);
            }
        }
    }
}
