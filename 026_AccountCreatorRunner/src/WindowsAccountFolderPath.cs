/*
 * Immutable pairing of a special-folder kind with the path read for it from the user's registry
 * Shell Folders key.
 */
using System;

namespace AccountCreatorRunner
{
    public class WindowsAccountFolderPath
    {
        public WindowsAccountFolderPath(Environment.SpecialFolder specialFolder, string folderPath)
        {
            SpecialFolder = specialFolder;
            FolderPath = folderPath;
        }

        public Environment.SpecialFolder SpecialFolder { get; }

        public string FolderPath { get; }
    }
}
