/*
 * Builds the set of folders to back up from a backup policy and the account it applies to. Create
 * makes a repository only when the session's backup option has bit 0x200 set, and otherwise
 * returns null. LoadUnits then backs up either every fixed drive or the policy's custom folders.
 * Custom folders containing '%' placeholders are expanded against the account's profile path,
 * which is read from the registry by SID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Operations;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Contracts.Pelnotia.Policy;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.Client.Core.AccountManagement.User;
using Guard = System.Guard;
namespace DorbeVex.Client.Library.Repositories
{
    public class BackupPolicyRepository : Logged<BackupPolicyRepository>, IBackupPolicyRepository
    {
        private readonly PolicyInfo _policy;

        private readonly Account _account;

        public BackupPolicyRepository(PolicyInfo policy, Account account)
        {
            _policy = Guard.AgainstNull(policy, "policy");
            _account = Guard.AgainstNull(account, "account");
        }

        public PolicyInfo Policy => _policy;

        public Account Account => _account;

        public IReadOnlyCollection<DataUnit> LoadUnits()
        {
        using var op = Operation();
            var list = new List<DataUnit>();
            // The policy value is cast through int, so its numeric flags carry over unchanged into
            // the local enum.
            var windowsFolders = (BackupPolicyWindowsFolders)(int)Policy.WindowsFolders;
            // Whole drives are chosen when any Windows folder flag is set or any included
            // extension belongs to the EntireContents group. For example, a policy with no Windows
            // folders but one EntireContents extension still backs up all fixed drives.
            var useAllDrives = (int)windowsFolders != 0 || Policy.IncludedFileExtensions.AnySafe((FileExtensionInfo c) => c.Group == FileExtensionGroup.EntireContents);
            list.AddRange(useAllDrives ? GetAllFixedDrives() : GetCustomFolders());

            // Both branches can come back empty, for instance when there are no custom folders,
            // and an empty set is treated as an error rather than as a backup of nothing.
            if (list.Count == 0)
                                    throw new EmptyBackupSetException();

            return list;
        }

        public IReadOnlyCollection<DataUnit> GetAllFixedDrives()
        {
            // Each logical drive root becomes one folder unit, and removable, network and optical
            // drives are skipped.
            return (from c in Directory.GetLogicalDrives()
                select new DriveInfo(c)
                into d
                where d.DriveType == DriveType.Fixed
                select new BackupsetFolder(d.Name)).ToArray();
        }

        public IReadOnlyCollection<DataUnit> GetCustomFolders()
        {
            using var op = StaticOperation();
            var policy = Policy;
            var userSid = Account.SID;
            if (!policy.IncludedCustomFolders.AnySafe())
            {
                return Array.Empty<DataUnit>();
            }
            var list = new List<DataUnit>();
            var folders = policy.IncludedCustomFolders;
            // A '%' anywhere in a path marks it for placeholder expansion, which needs the
            // account's SID to find the profile path.
            bool containsUserProfile = folders.Any(c => c.IndexOf('%') >= 0);
            if (containsUserProfile)
            {
                op.Info("Policy contains a custom folder with dynamic username");
                if (string.IsNullOrEmpty(userSid))
                {
                    throw new UserSidNotSetException();
                }
                var userProfilePath = GetUserProfilePath(userSid);
                op.Info("UserProfilePath in Registry is " + userProfilePath);
                folders = XPath.HandlePlaceHolders(folders, userProfilePath).ToArray();
            }
            foreach (var item in folders)
            {
                // Folders that are missing or unreadable are only logged, and they are still added
                // to the set.
                if (!System.IO.Directory.Exists(item))
                {
                    op.Warn("Policy has custom backup folder " + item + " that does not exist (or not accessible)");
                }
                list.Add(new BackupsetFolder(item));
            }
            return list.AsReadOnly();
        }

        public static string GetUserProfilePath(string userSid)
        {
        using var op = StaticOperation();
            try
            {
                var text = "Software\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + userSid;
                // OpenSubKey returns null when no profile entry exists for this SID.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(text);
                Guard.AgainstNull(registryKey, "regProfileList");
                var userProfilePath = (registryKey.GetValue("ProfileImagePath") as string);
                op.Info("UserProfilePath in Registry for userSid " + userSid + " is " + userProfilePath);
                return userProfilePath;
            }
            catch (Exception e)
            {
                op.Error(e);
                return null;
            }
        }

        public static IBackupPolicyRepository Create(IBackupSession backupSession)
        {
            // Masking with 0x200 and comparing with 512 tests that single bit.
            if (((uint)backupSession.BackupOption & 0x200u) != 512)
            {
                return null;
            }

            return new BackupPolicyRepository(backupSession.BackupPolicy, backupSession.Account);
        }
    }
}
