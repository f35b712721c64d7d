/*
 * Base for fillers that copy the build output tree into a WixSharp project. Fill adds the root Dir
 * through AddInstallerRoot and walks down to its deepest first-child directory. It then scans
 * every file under the source path and keeps those that pass both the include and exclude filters.
 * For each kept file it recreates the file's subfolders below that directory, marks the file
 * permanent if it matches the permanent masks, and passes it to FillFile, which signs it and adds
 * it. Subclasses supply the root path, the install-dir flag and the three mask lists.
 */
extern alias client;
using WixSharp;
using WixSharp.CommonTasks;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using VALSAFEN.Installer.WixSharp.Tools;
using client::VALSAFEN.SharedEverywhere.Filtering;
using File = WixSharp.File;


namespace VALSAFEN.Installer.WixSharp.Fillers.ComponentsFillers
{
    public abstract class ComponentsFiller : IProjectFiller
    {
        /// <summary>
        /// Subclass constructors overwrite this after calling the base constructor with an empty
        /// string, so it must be set before Fill runs.
        /// </summary>
        protected string InstallerRoot { get; set; }

        protected virtual string GetSourcePath
        {
            get { return Paths.BuildTargetPath; }
        }

        protected ComponentsFiller(string installerRoot)
        {
            InstallerRoot = installerRoot;
        }

        public virtual void Fill(Project project)
        {
            Console.WriteLine("\r\nStart {0}", GetType().Name);

            // The root Dir can hold nested Dirs, one for each path segment. Files are attached
            // below the deepest one, and only the first child is followed at each level.
            Dir currentDir = AddInstallerRoot(project);
            while (currentDir.Dirs.Any())
            {
                currentDir = currentDir.Dirs.First();
                while (currentDir.Dirs.Any())
                {
                    currentDir = currentDir.Dirs.First();
                }
            }


            var includeFileterProcessor = new FilterPathsProcessor(GetComponentIncludeMasks(), FilterMethods.Match);
            var excludeFileterProcessor = new FilterPathsProcessor(GetComponentExcludeMasks(), FilterMethods.NotMatch);
            var permanentFileterProcessor = new FilterPathsProcessor(GetPermanentAttributesMasks(), FilterMethods.Match);

            string sourcePath = GetSourcePath;
            long totalSize = 0;

            // Recursive listing of every file. Directory.GetFiles throws if the source path does
            // not exist.
            var files = Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                var directory = Path.GetDirectoryName(file);
                // A file is kept only when both the include and exclude processors return true.
                // The exclude processor was built with NotMatch.
                if (directory != null
                    && includeFileterProcessor.Filter(file)
                    && excludeFileterProcessor.Filter(file))
                {
                    Dir loopCurrent = currentDir;
                    // Files directly in the source folder stay in currentDir. For example, with
                    // source path C:\build and file C:\build\x64\a.dll, the remainder \x64 splits
                    // to ["x64"], so an x64 Dir is used under currentDir.
                    if (directory.Length > sourcePath.Length)
                    {
                        var loopList = directory.Substring(sourcePath.Length, directory.Length - sourcePath.Length)
                            .Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries)
                            .ToArray();

                        var loopDir = sourcePath;
                        foreach (var folderName in loopList)
                        {
                            loopDir = Path.Combine(loopDir, folderName);

                            // An existing Dir with the same name is reused, so all files from one
                            // folder share one Dir. loopDir is used only for the log line.
                            Dir innerDir = loopCurrent.Dirs.FirstOrDefault(item => item.Name == folderName);
                            if (innerDir == null)
                            {
                                innerDir = new Dir(folderName);
                                Console.WriteLine("Adding folder: {0}", loopDir);
                                loopCurrent.AddDir(innerDir);
                            }
                            loopCurrent = innerDir;
                        }
                    }

                    var newFile = new File(file);

                    // Permanence is checked only for files that already passed include and
                    // exclude.
                    if (permanentFileterProcessor.Filter(file))
                    {
                        Console.WriteLine("Marked as Permanent");
                        newFile.SetComponentPermanent(true);
                    }

                    long fileSize = new FileInfo(file).Length;
                    totalSize += fileSize;

                    // Both the filler's root leaf and the mirrored folder are passed, so an
                    // override can place a file in either.
                    FillFile(currentDir, loopCurrent, newFile, fileSize, totalSize);
                }
                else
                {
                    if (LogSkipped)
                    {
                        Console.WriteLine("Skipping File: {0}", file);
                    }
                }

            }

            Console.WriteLine("\r\nEnd {0}", GetType().Name);
        }

        /// <summary>
        /// Default placement: logs the size and the running total, signs the source file through
        /// SignTool, then adds it to the mirrored folder.
        /// </summary>
        protected virtual void FillFile(Dir fillerRoot, Dir currentRoot,
                                    File fileEntity, long fileSize, long totalSize)
        {
            Console.WriteLine("Adding file: {0}, size: {1}, totalsize: {2}",
                                    fileEntity.Name,
                                    fileSize.ToSizeString(),
                                    totalSize.ToSizeString());

            SignTool.SignFileAndCheck(fileEntity.Name);

            currentRoot.AddFile(fileEntity);
        }

        /// <summary>
        /// Adds the whole InstallerRoot path as one Dir with the subclass's install-dir flag. The
        /// overrides then change the nested Dirs it produces.
        /// </summary>
        protected virtual Dir AddInstallerRoot(Project project)
        {
            var installDir = new Dir(InstallerRoot) {IsInstallDir = IsInstallDir};
            project.AddDir(installDir);
            return installDir;
        }

        protected abstract bool IsInstallDir { get; }

        protected abstract IEnumerable<string> GetComponentIncludeMasks();

        protected abstract IEnumerable<string> GetComponentExcludeMasks();

        protected abstract IEnumerable<string> GetPermanentAttributesMasks();

        /// <summary>
        /// When true, Fill prints every file rejected by the filters.
        /// </summary>
        protected virtual bool LogSkipped
        {
            get { return false; }
        }

    }
}
