/*
 * Serializable rule holding a single host address field, EsxHostAddress.
 */
namespace Jalderia.Common
{
    using System;

    [Serializable]
    public class EsxConfigurationProtectionRule
    {
        public string EsxHostAddress;
    }
}
