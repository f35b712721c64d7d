using System;

namespace Jalderia.ObjectModel.Licensing
{
    /// <summary>
    /// Settings of the license manager (ILicenseManager.SetParameters).
    /// </summary>
    [Serializable]
    public class LicenseManagerParameters
    {
    }
}
