using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The backup tree's network share prompts: each asks in FrmNetworkConnection for the share
    /// (\\server\share) and its user and password, and opens the connection the user gives.
    /// </summary>
    public static class AddMappedDriveViewHelper
    {
        /// <summary>
        /// A new share connection, opened; null when the user cancels or names no share.
        /// </summary>
        public static NetworkConnection NewNetworkConnection(IWin32Window owner, string user, string password)
        {
            return Prompt(owner, string.Empty, user, password);
        }

        /// <summary>
        /// A connection to the share of toEdit with the user's new values, opened; null when the
        /// user cancels.
        /// </summary>
        public static NetworkConnection EditNetworkConnection(IWin32Window owner, NetworkConnection toEdit, IDictionary<string, NetworkConnection> openedConnections)
        {
            return Prompt(owner, toEdit.RemoteName, toEdit.Login, toEdit.Password);
        }

        /// <summary>
        /// Asks for the credentials of the share that holds path, unless an open connection already
        /// reaches it; true when no connection could be had (the user cancelled).
        /// </summary>
        public static bool PromptForUnc(IWin32Window owner, string path, ref NetworkConnection connection, IDictionary<string, NetworkConnection> openedConnections, Fileset includedFileset, bool silent)
        {
            foreach (NetworkConnection opened in openedConnections.Values)
            {
                if (opened.IsOpened && path.StartsWith(opened.RemoteName, StringComparison.OrdinalIgnoreCase))
                {
                    connection = opened;
                    return false;
                }
            }
            if (silent)
            {
                return true;
            }
            connection = Prompt(owner, path, null, null);
            return connection == null;
        }

        private static NetworkConnection Prompt(IWin32Window owner, string path, string user, string password)
        {
            using (var dialog = new FrmNetworkConnection(path, user, password))
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK || !dialog.IsNetworkLocation)
                {
                    return null;
                }
                NetworkConnection connection = dialog.NetworkConnection;
                connection.Open();
                return connection;
            }
        }
    }
}
