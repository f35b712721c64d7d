using System;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Which authority a stored credential is for.
    /// </summary>
    [Serializable]
    public enum JalderiaCredentialType
    {
        System,
        Ads,
        Jalderia,
    }

    /// <summary>
    /// Keys of JalderiaCredential.properties.
    /// </summary>
    [Serializable]
    public enum JalderiaCredentialProperties
    {
    }
}
