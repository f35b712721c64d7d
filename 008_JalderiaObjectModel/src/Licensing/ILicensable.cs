/*
 * Lets an object list its license matters as uint values and check its restrictions against a
 * license, filling in a validation result.
 */
using System.Collections.Generic;

using Jalderia.Base.Licensing;

namespace Jalderia.ObjectModel.Licensing
{
    public interface ILicensable
    {
        IEnumerable<uint> GetLicenseMatters();

        bool ValidateLicenseRestrictions(License license, LicenseValidationResult validationResult);
    }
}
