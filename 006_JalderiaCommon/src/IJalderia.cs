/*
 * Remotable service contracts: a component manager that hands out components by flag and reports
 * versions, state and security mode; the components themselves; navigators over backup contents
 * addressed by arrays of path segments; and a source of bare-metal recovery configuration files.
 * The manager and each component point at each other: GetComponent maps a JalderiaComponentFlag to
 * a component, and that component's ComponentManager leads back to the manager. Nearly every
 * member carries an AllowedRole attribute naming a Permission value, and the attribute is set per
 * accessor where a property has more than one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaConfigurable
    {
        /// <summary>
        /// Returns its settings as string key/value pairs.
        /// </summary>
        IDictionary<string, string> Configure();
    }

    [RemotingShareInterface]
    public interface IJalderiaComponentManager
    {
        [AllowedRole(Permission.Anonymous)]
        IJalderiaComponent GetComponent(JalderiaComponentFlag componentFlag);

        JalderiaComponentFlag ComponentMask { [AllowedRole(Permission.Anonymous)] get; }

        Version CommonVersion { [AllowedRole(Permission.Anonymous)] get; }

        /// <summary>
        /// The getter is tagged Anonymous but the setter Administrator, so reading and changing the
        /// mode carry different roles.
        /// </summary>
        SecurityMode RoleBasedSecurity { [AllowedRole(Permission.Anonymous)] get; [AllowedRole(Permission.Administrator)] set; }

        [AllowedRole(Permission.ReadOnly)]
        bool GetLastTerminationResult(out bool startAfterUnexpectedTermination);

        ComponentState ComponentState { [AllowedRole(Permission.Anonymous)] get; }
    }

    [RemotingShareInterface]
    public interface IJalderiaComponent
    {
        IJalderiaComponentManager ComponentManager { [AllowedRole(Permission.Anonymous)] get; }

        JalderiaComponentFlag ComponentFlag { [AllowedRole(Permission.Anonymous)] get; }

        string AssemblyVersion { [AllowedRole(Permission.Anonymous)] get; }

        string AssemblyFileVersion { [AllowedRole(Permission.Anonymous)] get; }

        string ProductInfo { [AllowedRole(Permission.Anonymous)] get; }

        DateTime CreationTime { [AllowedRole(Permission.Anonymous)] get; }

        ComponentState ComponentState { [AllowedRole(Permission.Anonymous)] get; }
    }

    /// <summary>
    /// Backup content is addressed as an array of path segments. This base interface has no
    /// RemotingShareInterface mark; only the tree navigator derived from it does.
    /// </summary>
    public interface IJalderiaBackupItemNavigator
    {
        /// <summary>
        /// Enums the backup contents.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>list of backup items</returns>
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaBackupItemInfo> EnumBackupItems(string[] path);

        /// <summary>
        /// Gets the backup item.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="itemInfo">The item info.</param>
        [AllowedRole(Permission.ReadOnly)]
        bool GetBackupItem(string[] path, out JalderiaBackupItemInfo itemInfo);

        [AllowedRole(Permission.ReadOnly)]
        List<string[]> LookupBackupItemPaths(string[] path);
    }

    /// <summary>
    /// Extends the item navigator with GetBackupItemsTree, which returns its result as a single
    /// JalderiaBackupNodeItemInfo root through an out parameter.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaBackupTreeNavigator : IJalderiaBackupItemNavigator
    {
        /// <summary>
        /// Gets the backup items tree.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="rootNodeItem">The root node item.</param>
        [AllowedRole(Permission.ReadOnly)]
        void GetBackupItemsTree(string[] path, out JalderiaBackupNodeItemInfo rootNodeItem);
    }

    /// <summary>
    /// Each getter returns a configuration as a Stream plus a file name through out parameters. The
    /// two GetBareMetalRecoveryConfig overloads differ only in their key: a recovery policy Guid or
    /// a help desk id string.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaBareMetalRecoveryConfig
    {
        [AllowedRole(Permission.ReadOnly)]
        void GetBareMetalRecoveryConfig(Guid recoveryPolicyId, out Stream configStream, out string configFilename);

        [AllowedRole(Permission.ReadOnly)]
        void GetLinuxLiveCdConfig(JalderiaBareMetalRecoveryConfigCreationFlags creationFlags,
                                  out Stream configStream, out string configFilename);

        [AllowedRole(Permission.ReadOnly)]
        void GetBareMetalRecoveryConfig(string helpDeskId, out Stream configStream, out string configFilename);

        [AllowedRole(Permission.ReadOnly)]
        void GetBareMetalRecoveryInteractiveConfig(JalderiaBareMetalRecoveryConfigCreationFlags creationFlags, 
            out Stream configStream, out string configFilename);

        /// <summary>
        /// Takes a SecurityMode argument, the same type the component manager exposes as
        /// RoleBasedSecurity.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        void GetRecoveryEnvironmentServiceConfig(SecurityMode roleBasedSecurity,
                                                            out Stream configStream, out string configFilename);
        /// <summary>
        /// Read-only: it has only a getter, tagged ReadOnly.
        /// </summary>
        JalderiaComputerRole RecoveryRole { [AllowedRole(Permission.ReadOnly)]get; }
    }
}
