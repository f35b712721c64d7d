/*
 * Sends the proxy settings captured at construction (enabled flag, address, port, user, password)
 * to the service under the current signed-in identity. The request is built when Handle runs, so
 * the identity it reads is the one stored by a preceding login; any exception from the call
 * becomes an ErrSetProxy result.
 */
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;

namespace OlbConnector
{
    class CommandHandlerProxy : CommandHandler
    {
        bool m_enabled;
        string m_address;
        /// <summary>
        /// Ushort limits the port to 0–65535; Program parses it with UInt16.Parse.
        /// </summary>
        ushort m_port;
        string m_user;
        string m_password;

        public CommandHandlerProxy(bool enabled, string address, ushort port, string user, string password)
        {
            m_enabled = enabled;
            m_address = address;
            m_port = port;
            m_user = user;
            m_password = password;
        }
        public override Error Handle()
        {
            var request = new SetInternetSettingsRequest
            {
                Identity = NorvolorClient.GetIdentity(),
                InternetSettings = new InternetSettingsContract { 
                    ProxyEnable = m_enabled, 
                    Address = m_address, 
                    Port = m_port, 
                    User = m_user, 
                    Password = m_password }
            };

            try
            {
                NorvolorClient.Get().SetInternetSettings(request);
            }
            catch(System.Exception e)
            {
                return new Error(ErrCode.ErrSetProxy, e.Message);
            }
            return Error.Ok();
        }
    }
}
