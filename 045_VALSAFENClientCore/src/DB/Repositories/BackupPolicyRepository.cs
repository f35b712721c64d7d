/*
 * Turns a backup policy into the list of folders a backup run should cover. LoadUnits picks
 * between every fixed drive and the policy's custom folders, and refuses an empty result. Custom
 * folder paths containing '%' are expanded against the user's profile path, found through the
 * account SID in the Windows registry. Create builds a repository only for sessions flagged as
 * policy-driven.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Tools;
using Microsoft.Win32;
using VALSAFEN.Contracts.Pelnotia.Policy;
using Operations;
using Operations.Logger;
using XPath = VALSAFEN.Client.Core.Tools.XPath;
using ToolsExt = System.ToolsExt;
#pragma warning disable CS1591

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class BackupPolicyRepository : Logged<BackupPolicyRepository>, IBackupPolicyRepository
    {
        public PolicyInfo Policy { get; }
        public Account Account { get; }

        public BackupPolicyRepository(PolicyInfo policy, Account account)
        {
            Policy = Guard.AgainstNull(policy, nameof(policy));
            Account = Guard.AgainstNull(account, nameof(account));
        }

        public IReadOnlyCollection<DataUnit> LoadUnits()
        {
            using (this.Operation())
            {
                var dataUnitList = new List<DataUnit>();

                // A non-zero WindowsFolders value or any included extension in the FixedDrive
                // group switches the backup to whole fixed drives, and then the custom folder list
                // is ignored.
                var isAllWinFolders = Policy.WindowsFolders != 0 || Policy.IncludedFileExtensions.AnySafe(item => item.Group == FileExtensionGroup.FixedDrive);

                dataUnitList.AddRange(isAllWinFolders ? GetAllFixedDrives() : GetCustomFolders());

                // Covers both a machine with no fixed drives and a policy with no custom folders.
                if (!dataUnitList.Any())
                {
                    throw new EmptyBackupSetException();
                }
                return dataUnitList;
            } // end using
        }

        /// <summary>
        /// Each fixed drive contributes its root, for example "C:\", as one folder unit; removable,
        /// network and optical drives are filtered out.
        /// </summary>
        public IReadOnlyCollection<DataUnit> GetAllFixedDrives()
        {
            return Directory.GetLogicalDrives()
                .Select(item => new DriveInfo(item))
                .Where(item => item.DriveType == DriveType.Fixed)
                .Select(item => new BackupsetFolder(item.Name))
                .ToArray();
        }

        public IReadOnlyCollection<DataUnit> GetCustomFolders()
        {
            using (var op = StaticOperation())
            {
                var policy = Policy;
                var sid = Account.SID;
                // A null or empty list returns an empty set, which LoadUnits then turns into
                // EmptyBackupSetException.
                if (!policy.IncludedCustomFolders.AnySafe())
                    return Array.Empty<DataUnit>();
                
                var dataUnitList = new List<DataUnit>();
                var customDirectories = policy.IncludedCustomFolders;
                // Placeholders need the user's profile path, so a missing SID is an error only
                // when at least one path contains '%'.
                if (customDirectories.Any(item => item.IndexOf('%') >= 0))
                {
                    op.Info("Resolving placeholders...");
                    if (string.IsNullOrEmpty(sid))
                    {
                        throw new UserSidNotSetException();
                    }

                    var userProfilePath = GetUserProfilePath(sid);
                    op.Info("User Profile Path: " + userProfilePath);
                    customDirectories = XPath.HandlePlaceHolders(customDirectories, userProfilePath).ToArray();

                }

                foreach (var customDir in customDirectories)
                {
                    // A missing directory is only logged and is still added, so the backup set
                    // keeps it.
                    if (!Directory.Exists(customDir))
                    {
                        op.Warn("Custom Directory " + customDir + " was not found");
                    }

                    dataUnitList.Add(new BackupsetFolder(customDir));
                }

                return dataUnitList.AsReadOnly();
            } // end using
        }

        /// <summary>
        /// Reads ProfileImagePath under the ProfileList key for the SID in the local-machine hive.
        /// A missing key trips the guard, and that or any other failure is logged and returns null
        /// instead of throwing.
        /// </summary>
        public static string GetUserProfilePath(string userSid)
        {
            using (var op = StaticOperation())
            {
                try
                {
                    var key = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\" + userSid;
                    var registryKey = Registry.LocalMachine.OpenSubKey(key);
                    Guard.AgainstNull(registryKey, "key");
                    
                    var val = registryKey.GetValue("ProfileImagePath") as string;
                    op.Info($"SID: {userSid}, ProfilePath: {val}");

                    return val;
                }
                catch (Exception e)
                {
                    op.Error(e);
                }

                return null;
            }
        }
        public static IBackupPolicyRepository Create(IBackupSession backupSession)
        {
            // Returns null for sessions not marked with IsBackupPolicy, so callers must handle a
            // missing repository.
            if (!backupSession.BackupOption.HasFlag(BackupOption.IsBackupPolicy))
                return null;
            return new BackupPolicyRepository(backupSession.BackupPolicy, backupSession.Account);
        }
    }

    public static class PolicyInfoExt
    {
        /// <summary>
        /// Casts the raw numeric WindowsFolders value to the flags enum without validation.
        /// </summary>
        public static BackupPolicyWindowsFolders BackupPolicyWindowsFolders(this PolicyInfo policyInfo)
        {
            return (BackupPolicyWindowsFolders)policyInfo.WindowsFolders;
        }
    }

   

}
