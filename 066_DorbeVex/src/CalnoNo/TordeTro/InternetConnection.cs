using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Provides a summary of Internet connectivity.
    /// </summary>
    public class InternetConnection
    {
        #region Nested Types
        /// <summary>
        /// Describes the status of the Internet connection.
        /// </summary>
        [Flags]
        enum InternetGetConnectedStateFlags
        {
            /// <summary>
            /// Local system uses a modem to connect to the Internet.
            /// </summary>
            INTERNET_CONNECTION_MODEM = 0x1,
            /// <summary>
            /// Local system uses a local area network to connect to the Internet.
            /// </summary>
            INTERNET_CONNECTION_LAN = 0x2,
            /// <summary>
            /// Local system uses a proxy server to connect to the Internet.
            /// </summary>
            INTERNET_CONNECTION_PROXY = 0x4,
            /// <summary>
            /// Local system has RAS installed.
            /// </summary>
            INTERNET_CONNECTION_RAS_INSTALLED = 0x10,
            /// <summary>
            /// Local system is in offline mode.
            /// </summary>
            INTERNET_CONNECTION_OFFLINE = 0x20,
            /// <summary>
            /// Local system has a valid connection to the Internet, but it might or might not be currently connected.
            /// </summary>
            INTERNET_CONNECTION_CONFIGURED = 0x40,
        }
        #endregion

        #region Interop Methods
        /// <summary>
        /// Retrieves the connected state of the local system.
        /// </summary>
        /// <param name="description">Flags specifying the modem connection type.
        /// 
        /// If Internet connection is by modem.
        ///     INTERNET_CONNECTION_MODEM         The local system uses a modem to connect to the Internet.
        /// 
        /// If Internet connection is by LAN.
        ///     INTERNET_CONNECTION_LAN           The local system uses a local area network to connect to the Internet
        /// 
        /// If proxy server is used by LAN.
        ///     INTERNET_CONNECTION_PROXY         The local system uses a proxy server to connect to the Internet.
        /// 
        /// If Remote Asccess Service (RAS) is installed.
        ///     INTERNET_CONNECTION_RAS_INSTALLED The local system has RAS installed.
        /// 
        /// If local system is currently in offline mode.
        ///     INTERNET_CONNECTION_OFFLINE       The local system is in offline mode.
        /// 
        /// If local system has a valid connection to the Internet, evem though it might or might not be currently cconnected.
        ///     INTERNET_CONNECTION_CONFIGURED    The local system has a valid connection to the Internet, but it might or might not be currently connected.</param>
        /// <param name="reservedValue"></param>
        /// <returns>True if there is a connection to the Internet, otherwise false.</returns>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out InternetGetConnectedStateFlags description, int reservedValue);
        #endregion

        #region Constructor
        /// <summary>
        /// Private so the class is only used through its static method.
        /// </summary>
        private InternetConnection() {}
        #endregion

        #region Public Interface
        /// <summary>
        /// Checks the connection state of the local system.
        /// </summary>
        /// <returns>True if there is a connection to the Internet, otherwise false.</returns>
        public static bool CheckInternetConnection()
        {
            try
            {
                InternetGetConnectedStateFlags description;
                // The second argument is reserved and must be 0.
                bool isConnected = InternetGetConnectedState(out description, 0);

                if (isConnected)
                    System.SysLog.Trace("Internet connection is available: " + description);
                else
                    System.SysLog.Trace("Internet connection is not available: " + description);

                return isConnected;
            }
            catch (Exception ex)
            {
                // Errors are traced and also logged, and never reach the caller.
                System.SysLog.Trace("Error checking internet connection: " + ex.Message);
                System.SysLog.LogError(ex, "Error checking internet connection at CheckInternetConnection()");
                return false;
            }
        }        
        #endregion
    }
}
