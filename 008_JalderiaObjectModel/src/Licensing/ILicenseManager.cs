/*
 * Declares license handling: importing licenses and license sets from objects or streams, looking
 * them up, enforcing and revoking them per computer, and validating signatures and activation. It
 * raises events when a license is revoked or enforced. Only the two events and the get, enumerate
 * and signature-check members carry the AgentMain role attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Jalderia.Base.Licensing;
using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Licensing
{
    [RemotingShareInterface]
    public interface ILicenseManager
    {
        [AllowedRole(Permission.AgentMain)]
        event EventHandler<LicenseEventArgs> LicenseRevoked;

        [AllowedRole(Permission.AgentMain)]
        event EventHandler<LicenseEventArgs> LicenseEnforced;

        void ImportLicense(License license);

        void ImportLicense(License license, string additionalData);

        /// <summary>
        /// The stream overloads return the imported License, while the overloads taking a License
        /// object return nothing.
        /// </summary>
        License ImportLicense(Stream licenseStream);

        License ImportLicense(Stream licenseStream, string additionalData);

        void ImportLicenseSet(Stream licenseSetXmlStream);

        void ImportLicenseSet(LicenseSet licenseSet);

        /// <summary>
        /// The bool reports the result of the lookup by id, and the license is returned through the
        /// out parameter.
        /// </summary>
        [AllowedRole(Permission.AgentMain)]
        bool GetLicense(Guid licenseId, out License license);

        bool ValidateLicensable(ILicensable licensable, out LicenseValidationResult licenseValidationResults);

        [AllowedRole(Permission.AgentMain)]
        IEnumerable<License> EnumLicenses();

        [AllowedRole(Permission.AgentMain)]
        IEnumerable<License> EnumEnforcedLicenses();

        bool DeleteLicense(Guid licenseId);

        bool EnforceLicense(Guid licenseId, Guid computerId);

        bool RevokeLicense(Guid licenseId, Guid computerId);

        [AllowedRole(Permission.AgentMain)]
        bool ValidateLicenseSignature(License license);

        bool ValidateLicenseActivation(License license);

        bool ValidateLicenseActivation(License license, string additionalData);

        /// <summary>
        /// LicenseState is a Flags enum, so state can combine Expired and Corrupted, giving the
        /// value 3.
        /// </summary>
        void SetLicenseState(Guid licenseId, LicenseState state, bool clear);

        void UpdateLicenseSet();

        void UpdateLicenseSetByKey(string activationKey);

        void CreateRmbLicenseSet(string savePath, string licenseId);

        void SetParameters(LicenseManagerParameters parameters);

        void Syncronize(bool suspendErrors, TimeSpan updatePeriod);

        string GetMoreLink();

        bool IsProductRegistered(bool useCachedAnswer);
    }
}
