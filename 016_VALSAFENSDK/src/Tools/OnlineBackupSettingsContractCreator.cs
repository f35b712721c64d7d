/*
 * Builder that collects paths and network shares through its Add and Exclude calls and turns them
 * into an OnlineBackupSettingsContract. The four lists keep their contents across Create calls
 * until Clear empties them, so later contracts from the same instance include every earlier
 * addition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Backup;

namespace VALSAFEN.SDK.Tools
{
    public class OnlineBackupSettingsContractCreator
    {
        readonly List<string> _includedDirs = new List<string>();
        readonly List<string> _includedFiles = new List<string>();
        readonly List<string> _excludes = new List<string>();
        readonly List<NetShareContract> _netShares = new List<NetShareContract>();

        public void Clear()
        {
            _includedFiles.Clear();
            _includedDirs.Clear();
            _excludes.Clear();
            _netShares.Clear();
        }

        public OnlineBackupSettingsContract Create()
        {
            // Directories, files and exclusions are first de-duplicated with exact, case-sensitive
            // string equality and then sorted case-insensitively. For example, "Logs", "docs",
            // "Logs" becomes "docs", "Logs". Paths that differ only in case both remain, in the
            // order they were added, because OrderBy is stable.
            var res = new OnlineBackupSettingsContract
            {
                ProtectFileset = new FilesetContract
                {
                    IncludedDirs = _includedDirs.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase).Select(item => new FilesetDirContract { DirectoryPath = item }).ToArray(),
                    IncludedFiles = _includedFiles.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase).Select(item => new FilesetFileContract { FilePath = item }).ToArray(),
                    Excludes = _excludes.Distinct().OrderBy(item => item, StringComparer.InvariantCultureIgnoreCase).Select(item => new FilesetExcludeItemContract { ExcludePath = item }).ToArray()
                },
                NetShares = _netShares.ToArray()
            };
            return res;
        }

        public void AddFile(string filePath)
        {
            _includedFiles.Add(filePath);
        }

        public void AddDir(string dirPath)
        {
            _includedDirs.Add(dirPath);
        }

        public void Exclude(string exclusionPath)
        {
            _excludes.Add(exclusionPath);
        }

        public void AddNetworkShare(string remoteName, string userLogin, string userPassword)
        {
            // Each call builds a new share with its own credentials. Create copies the shares in
            // the order they were added, without de-duplicating or sorting them.
            var item = new NetShareContract { RemoteName = remoteName, Credentials = new CredentialsContract { Login = userLogin, Password = userPassword } };
            _netShares.Add(item);
        }
    }
}
