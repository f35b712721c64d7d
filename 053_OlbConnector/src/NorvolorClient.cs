/*
 * Holds one process-wide SDK client and the identity from the last sign-in in static fields. Get
 * creates the client against Urls.SDKUrl on first call and returns the same instance afterwards;
 * the identity stays null until SetIdentity is called.
 */
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;

namespace OlbConnector
{
    class NorvolorClient
    {
        static INorvolorClient m_client;
        static IdentityContract m_identity;

        public static INorvolorClient Get()
        {
            if (m_client == null)
            {
                m_client = new VALSAFEN.SDK.NorvolorClient(Urls.SDKUrl, true);
            }
            return m_client;
        }

        public static void SetIdentity(IdentityContract identity)
        {
            m_identity = identity;
        }

        public static IdentityContract GetIdentity()
        {
            return m_identity;
        }
    }
}
