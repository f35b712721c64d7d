/*
 * Entry point that runs the entire installer build through InstallerCreator.CreateInstaller on a
 * single-threaded apartment thread.
 */
using System;
using VALSAFEN.Installer.WixSharp;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp
{
    public class Program
    {
        protected Program()
        {
        }

        [STAThread]
        static void Main()
        {
            InstallerCreator.CreateInstaller();
        }
    }
}
