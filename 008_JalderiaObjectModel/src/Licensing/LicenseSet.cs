using System;

namespace Jalderia.ObjectModel.Licensing
{
    /// <summary>
    /// A set of licenses imported as one (ILicenseManager.ImportLicenseSet).
    /// </summary>
    [Serializable]
    public class LicenseSet
    {
    }
}
