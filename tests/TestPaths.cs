using System;
using System.IO;

namespace VALSAFEN.Tests
{
    // The tests build into a folder of their own (tests/bin/), apart from the build's output folder
    // bin/ that the installer packs: the programs, plug-ins, edition builds and files beside them are
    // found in bin/ through Bin.
    internal static class TestPaths
    {
        public static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin")) + Path.DirectorySeparatorChar;
    }
}
