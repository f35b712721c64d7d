using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Secure.Container;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Bakes a fresh convenient export seal into the local USP row when an Ultra Safe account
    /// recovers its private key. The per-account export uses
    /// <see cref="EnvelopeKeyMaterial.WrapForConvenient(byte[], string)"/>.
    /// </summary>
    public static class ConvenientUpgradeHelper
    {
        /// <summary>
        /// Wraps <paramref name="kekPriv"/> under <paramref name="newPassphrase"/> as the
        /// primary USP entry's <c>WrappedPrivateKey</c>, promotes the envelope to
        /// <see cref="PrimeEndpointMode.Convenient"/>, and writes the envelope back to
        /// <see cref="VALSAFEN.Client.Core.AccountManagement.User.Account.PassPhraseEncrypted"/>.
        /// The caller is responsible for persisting the account afterward.
        /// </summary>
        /// <param name="account">Account whose <c>PrivateKeyEncrypted</c> holds the envelope.</param>
        /// <param name="kekPriv">The private key recovered by a prior unlock.</param>
        /// <param name="newPassphrase">The passphrase to seal the convenient export under.</param>
        /// <returns>True iff the upgrade succeeded; false if there is no envelope or no primary entry.</returns>
        public static bool ApplyConvenientUpgrade(Account account, byte[] kekPriv, string newPassphrase)
        {
            if (account == null)
            {
                // A null account or an unparseable value returns false and leaves the account
                // unchanged.
                return false;
            }

            if (!PrimeKeyEnvelope.TryParse(account.PassPhraseEncrypted, out var envelope))
            {
                SysLog.Warn(
                    "ApplyConvenientUpgrade: account.PassPhraseEncrypted is not a Prime envelope; skipping.");
                return false;
            }

            var primaryEntry = envelope.PrimaryEntry;
            if (primaryEntry == null)
            {
                SysLog.Warn("ApplyConvenientUpgrade: envelope has no primary entry; skipping.");
                return false;
            }

            // Wrapping happens only after both checks pass, so a skipped upgrade never touches
            // PassPhraseEncrypted.
            var wrappedPrivateKey = EnvelopeKeyMaterial.WrapForConvenient(kekPriv, newPassphrase);
            primaryEntry.WrappedPrivateKey = wrappedPrivateKey;
            // Both edits are made on the parsed envelope. The account sees them only when the
            // envelope is serialized back on the next line.
            envelope.Mode = PrimeEndpointMode.Convenient;
            // Only the in-memory account changes. Persisting it remains the caller's job.
            account.PassPhraseEncrypted = envelope.ToProtectedString();
            return true;
        }
    }
}
