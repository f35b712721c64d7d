/*
 * Finds the build assembly in the application folder, loads it, and creates an instance of a type
 * derived from Build found in it. The Build getter does this lazily using
 * ApplicationSettings.BuildTypeString. Callers may also call InitSpecificBuild directly with
 * another edition name or folder. CheckType is the virtual hook that every type in the loaded
 * assembly passes through.
 */
using System;
using System.Reflection;
using Alphaleonis.Win32.Filesystem;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Exceptions;
using File = Alphaleonis.Win32.Filesystem.File;

namespace VALSAFEN.Client.Core.Settings
{
    public class BuildLoader : IBuildLoader
    {
        /// <summary>
        /// Stays null until a load finds a Build type, and while it is null every read of Build
        /// attempts the load again.
        /// </summary>
        private Build _build;

        public Build Build
        {
            get
            {
                if (_build == null)
                {
                    InitSpecificBuild(ApplicationSettings.BuildTypeString);
                }

                return _build;
            }
        }

        public void InitSpecificBuild(string buildTypeName, string customAppPath = null)
        {
            Guard.AgainstNull(buildTypeName, nameof(buildTypeName));

            using (Operation oper = typeof(BuildLoader).Operation(nameof(InitSpecificBuild)))
            {
                // customAppPath goes through OrIfEmpty, with ApplicationSettings.ApplicationFolder
                // as the alternative folder.
                string appDir = customAppPath.OrIfEmpty(ApplicationSettings.ApplicationFolder);

                string assemblyPath = Path.Combine(appDir, "VALSAFEN.Build.dll");
                // The generic "VALSAFEN.Build.dll" wins over the edition-named one; the error
                // reports the generic path even when both are missing.
                if (!File.Exists(assemblyPath))
                {
                    // Edition fallback: for example, the name "Pro" looks for
                    // VALSAFEN.Build.Pro.dll in the same folder.
                    string candidate1 = Path.Combine(appDir, "VALSAFEN.Build." + buildTypeName + ".dll");
                    if (File.Exists(candidate1))
                    {
                        assemblyPath = candidate1;
                    }
                    else
                    {
                        throw new CannotLoadBuildException("Cannot find build assembly: " + assemblyPath);
                    }
                }

                // GetTypes returns every type in the assembly and each one is handed to CheckType,
                // so when several derive from Build the last one listed is kept.
                foreach (Type type in oper.Operation("Trying to load Assembly: " + assemblyPath,
                    o => Assembly.LoadFrom(assemblyPath)).GetTypes())
                {
                    CheckType(type);
                }
            }
        }

        protected virtual void CheckType(Type type)
        {
            // Activator.CreateInstance requires a parameterless constructor on the matched type.
            if (typeof(Build).IsAssignableFrom(type))
            {
                _build = Activator.CreateInstance(type) as Build;
            }
        }
    }
}
