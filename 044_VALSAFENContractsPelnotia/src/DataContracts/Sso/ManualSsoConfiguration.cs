/*
 * Manually entered single sign-on settings: an entity id string, a login URL and certificate text.
 */
using System;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Sso
{
    public class ManualSsoConfiguration
    {
        public string EntityId { get; set; }

        public Uri LoginUrl { get; set; }

        public string Certificate { get; set; }
    }
}
