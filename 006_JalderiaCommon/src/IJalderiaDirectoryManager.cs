/*
 * Keeps the directory of computers. Computers are added, updated, read, identified, listed with
 * optional filters and orders, removed, and moved into or out of maintenance mode, and their state
 * flags, addresses and certificates are managed. Three events report changed computers, state
 * changes, and computers forcibly removed from the database, the last carrying the removed ids as
 * a Guid sequence. The interface also hands out a per-computer IJalderiaComponentManager and an
 * IJalderiaNetworkNavigator.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base;
using System.Security.Cryptography;

namespace Jalderia.Common
{
    /// <summary>
    /// The interface of the directory manager.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaDirectoryManager
    {
        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ChangedEventArgs<JalderiaComputerInfo>> ComputerChanged;

        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ChangedEventArgs<IEnumerable<Guid>>> ComputersForciblyRemovedFromDb;

        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ComputerStateChangedEventArgs> ComputerStateChanged;

        /// <summary>
        /// Add computer to directoty.
        /// The method is used by agents when installing them.
        /// </summary>
        /// <param name="computerInfo">Computer's information.</param>
        [AllowedRole(Permission.BackupRestore)]
        void AddComputer(ref JalderiaComputerInfo computerInfo);

        /// <summary>
        /// Unlike AddComputer, results come back as a sequence of JalderiaDirectioryResult entries
        /// rather than through a ref argument.
        /// </summary>
        IEnumerable<JalderiaDirectioryResult<JalderiaComputerInfo>> AddComputers(IEnumerable<JalderiaComputerInfo> computersInfo);

        /// <summary>
        /// Update computer's information.
        /// </summary>
        /// <param name="computerInfo">Computer's information.</param>
        /// <returns>true - if the computer's information was changed
        /// by the call of the method;
        /// false - if noting was changed. It means that the information in
        /// the Directory was already updated.</returns>
        [AllowedRole(Permission.Administrator)]
        bool UpdateComputer(ref JalderiaComputerInfo computerInfo);

        /// <summary>
        /// UpdateComputers follows the same batch pattern as AddComputers.
        /// </summary>
        IEnumerable<JalderiaDirectioryResult<JalderiaComputerInfo>> UpdateComputers(IEnumerable<JalderiaComputerInfo> computersInfo);


        /// <summary>
        /// Gets computer's information.
        /// <param name="computerInfo">Computer's information.</param>
        /// <returns>Returns true.</returns>
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetComputer(ref JalderiaComputerInfo computerInfo);

        /// <summary>
        /// GetLocalComputer and GetAdminComputer take no id and deliver their result through out,
        /// so computerInfo is assigned whenever the call returns normally.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetLocalComputer(out JalderiaComputerInfo computerInfo);

        [AllowedRole(Permission.ReadOnly)]
        bool GetAdminComputer(out JalderiaComputerInfo computerInfo);

        [AllowedRole(Permission.ReadOnly)]
        void GetDefaultSettings(out JalderiaDefaultSettings defaultSettings);

        /// <summary>
        /// uninstall defaults to true, and the default is compiled into each call site from this
        /// declaration, so RemoveComputer(id) compiles as RemoveComputer(id, true).
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void RemoveComputer(Guid computerId, bool uninstall = true);

        [AllowedRole(Permission.BackupRestore)]
        void RemoveComputer(Guid computerId, bool uninstall, bool createUninstalTask);
        
        /// <summary>
        /// This overload takes a sequence of computer ids with the same two flags as the
        /// single-computer form.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void RemoveComputer(IEnumerable<Guid> computersId, bool uninstall, bool createUninstalTask);
        
        [AllowedRole(Permission.BackupRestore)]
        void RemoveComputer(Guid computerId, ComputerRemovalOptions options);

        void EnterToMaintenanceMode(Guid computerId, bool force);

        void LeaveMaintenanceMode(Guid computerId);


        /// <summary>
        /// Enumerate all computers in the directory.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaComputerInfo> EnumComputers();


        /// <summary>
        /// EnumComputers has three forms: no filter; a SearchFilter with typed orders, returning
        /// IList; or filters and orders given as strings, returning List.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaComputerInfo> EnumComputers(SearchFilter filter, JalderiaSearchOrder[] orders);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaComputerInfo> EnumComputers(string filters, string orders);


        [AllowedRole(Permission.ReadOnly)]
        void IdentifyComputer(ref JalderiaComputerInfo computerInfo);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaComponentManager GetComponentManager(Guid computerId);

        /// <summary>
        /// Both SetComputerState overloads take a JalderiaComputerState mask and return a
        /// JalderiaComputerState. They differ in whether the second control is a bool named clear
        /// or a ComputerStateSetOptions value.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        JalderiaComputerState SetComputerState(Guid computerId, JalderiaComputerState stateMask, bool clear);

        [AllowedRole(Permission.BackupRestore)]
        JalderiaComputerState SetComputerState(Guid computerId, JalderiaComputerState stateMask, ComputerStateSetOptions options);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaNetworkNavigator GetNetworkNavigator();

        void SetComputerAddress(Guid computerId, string address);


        /// <summary>
        /// The csr argument and the returned certificate are raw byte arrays, and
        /// GetComputerCertificate also returns byte[].
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        byte[] CreateComputerCertificate(Guid computerId, byte[] csr);

        [AllowedRole(Permission.Administrator)]
        void DeleteComputerCertificate(Guid computerId);

        [AllowedRole(Permission.ReadOnly)]
        byte[] GetComputerCertificate(Guid computerId);
    }
}
