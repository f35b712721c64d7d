/*
 * Builds and shows the account type selection dialog for an Account, and supplies the callbacks
 * that actually change the account. ShowDialog builds the view model and opens the window over the
 * main window. The Prime migration callback checks the password, applies and disposes the setup,
 * and saves the account. It then calls ChangeTypeToPrimeAndRefreshAsync, which fetches the server
 * key, hashes it, optionally seals an escrow envelope, copies the key into the local envelope,
 * switches the server type and polls until the account reports UltraSafePrime. The account is
 * saved again at the end.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using PresentationLibW.Properties;
using PresentationLibW.ViewModel.AccountTypeSelection;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;

namespace PresentationLibW.View
{
   public static class AccountTypeWindowHelper
   {
      /// <summary>
      /// Constructs the <see cref="AccountTypeSelectionViewModel"/> from the caller's
      /// <paramref name="account"/> and a settings-persistence delegate.
      /// </summary>
      public static AccountTypeSelectionViewModel BuildViewModel(
         Account account,
         Action<Account> saveAccount)
      {
         return new AccountTypeSelectionViewModel(
            currentType: (SecurityTypeContract)account.SecurityType,
            isSsoAccount: account.Credentials.IsBySso,
            hasBackedUpFiles: ct => Task.Run(() => account.BackupServer.HasBackedUpFiles(ct), ct),
            phraseGenerator: new Bip39RecoveryPhraseGenerator(),
            dataMigrationAction: async (setup, progress, ct) =>
            {
               // The password precheck runs before any progress or state change, so a failing
               // check leaves the account untouched.
               PrimePasswordPrecheck.Check(account.Password);

               progress.Report(Resources.AccountTypeSelection_UltraSafePrime_Progress_StoringKeyLocally);
               await Task.Run(() =>
               {
                  // A cancellation that arrives before the work starts skips ApplyTo and the save,
                  // but the finally below still disposes the setup.
                  ct.ThrowIfCancellationRequested();
                  try
                  {
                     setup.ApplyTo(account);
                     saveAccount(account);
                  }
                  finally
                  {
                     // The setup is disposed whether ApplyTo or saveAccount succeeds or throws, so
                     // its contents do not outlive this step.
                     setup.Dispose();
                  }
               }, ct);

               progress.Report(Resources.AccountTypeSelection_UltraSafePrime_Progress_ReadyForCloudAccountTypeSwitch);
               await ChangeTypeToPrimeAndRefreshAsync(account, ct);

               // This second save records what the server switch and the refresh changed. If any
               // earlier step throws, it does not run.
               saveAccount(account);
            },
            typeChangeAction: async (type, passPhrase, ct) =>
            {
               ct.ThrowIfCancellationRequested();
               try
               {
                  // For UltraSafePrime this callback makes no type change call and only saves the
                  // account; the Prime switch happens in dataMigrationAction.
                  if (type != SecurityTypeContract.UltraSafePrime)
                  {
                     var domainType = (SecurityType)type;
                     await Task.Run(() => account.ChangeAccountType(domainType, passPhrase), ct);
                  }
                  saveAccount(account);
               }
               catch (VALSAFENException valsafenEx)
               {
                  // The exception's own message is shown to the user, and the exception is then
                  // rethrown so the view model also sees the failure.
                  ElriVia.Show(null, valsafenEx.Message, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                  throw;
               }
               catch (Exception ex)
               {
                  // Unexpected failures are logged with details, while the user sees only a
                  // generic resource text. The exception is still rethrown.
                  SysLog.Error(ex, "Account type change failed.");
                  ElriVia.Show(null, DorbeVex.Client.Library.Properties.Resources.GenericHomePageView_PromptForAccountType_Account_type_changing_caused_an_error_, ElriViaButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                  throw;
               }
            },
            new DefaultPrimeKeyDeliverySink(),
            account.Email ?? account.Login);
      }

      public static void ShowDialog(Account account, Action<Account> saveAccount)
      {
         var viewModel = BuildViewModel(account, saveAccount);
         var window = new AccountTypeSelectionWindow(viewModel);
         // The main window is made the owner only when it exists and is not this same window.
         if (Application.Current?.MainWindow != null && Application.Current.MainWindow != window)
         {
            window.Owner = Application.Current.MainWindow;
         }
         window.ShowDialog();
      }

      private const string PrimeLocalKeyMissingMessage =
         "Prime local key is missing.";

      private static async Task ChangeTypeToPrimeAndRefreshAsync(Account account, CancellationToken ct)
      {
         ct.ThrowIfCancellationRequested();

         // An empty local passphrase blob stops the migration before any server call.
         if (string.IsNullOrEmpty(account.PassPhraseEncrypted))
         {
            throw new InvalidOperationException(PrimeLocalKeyMissingMessage);
         }

         // Plaintext legacy key. NEVER log this.
         string legacyKey;
         try
         {
            legacyKey = await FetchLegacyKeyAsync(account, ct);
         }
         catch (Exception ex) when (!(ex is OperationCanceledException))
         {
            throw new InvalidOperationException(
               "Could not reach the server to fetch the existing encryption key. " +
               "Check your connection and try again. (" + ex.GetType().Name + ")", ex);
         }

         if (string.IsNullOrEmpty(legacyKey))
         {
            throw new InvalidOperationException(
               "The server returned no encryption key for this account. " +
               "Prime migration requires the existing key; contact support if this account " +
               "is known to hold backup data.");
         }

         var primeHash = ComputeLegacyKeyHash(legacyKey);

         // Escrow is optional: a null result still goes to ChangeSecureType below.
         string sealedEscrow = BuildSealedEscrowEnvelope(account, legacyKey);

         // The legacy key is copied into the in-memory local envelope before the server switch. It
         // is persisted only by the caller's later save.
         PersistLegacyKeyIntoLocalEnvelope(account, legacyKey);

         // The server receives the hash of the legacy key, never the plaintext, together with the
         // sealed escrow or null.
         await Task.Run(() => account.InfiniscaleServer.ChangeSecureType(
            SecurityType.UltraSafePrime, primeHash, sealedEscrow, ct), ct);

         await WaitForPrimeTypeAsync(account, refreshTimeoutMs: 30000, ct); // wait for server to register and return new typed type
      }

      /// <summary>
      /// Mirror the legacy-key plaintext into the local Prime envelope's
      /// <c>LegacyKeyEncrypted</c> slot. If parsing fails the call is a no-op.
      /// </summary>
      private static void PersistLegacyKeyIntoLocalEnvelope(Account account, string legacyKeyPlaintext)
      {
         // If the blob does not parse as a Prime envelope, the account is left as it was and only
         // a warning is logged.
         if (string.IsNullOrEmpty(legacyKeyPlaintext)) return;
         if (!PrimeKeyEnvelope.TryParse(account.PassPhraseEncrypted, out var env))
         {
            SysLog.Warn("PersistLegacyKeyIntoLocalEnvelope: account.PassPhraseEncrypted is not a Prime envelope; skipping.");
            return;
         }
         env.LegacyKeyEncrypted = ProtectString.Protect(legacyKeyPlaintext);
         account.PassPhraseEncrypted = env.ToProtectedString();
      }

      /// <summary>
      /// Retrieves the current server-side encryption key as plaintext, or null when
      /// the server returns none. The result is never logged.
      /// </summary>
      private static async Task<string> FetchLegacyKeyAsync(Account account, CancellationToken ct)
      {
         // A null or zero-length key becomes null, which the caller turns into its "no encryption
         // key" error.
         var sec = await Task.Run(() => account.BackupServer.GetEncKey(ct), ct);
         if (sec == null || sec.Length == 0) return null;
         return sec.ToInsecureString();
      }

      /// <summary>
      /// SHA-256 hex of the plaintext legacy key.
      /// </summary>
      private static string ComputeLegacyKeyHash(string legacyKey)
      {
         using (var sha = SHA256.Create())
         {
            var bytes = Encoding.UTF8.GetBytes(legacyKey);
            // The UTF-8 copy of the key is zeroed in the finally, after the 32-byte digest has
            // been converted to hex.
            try { return HashHelper.ByteArrayToHex(sha.ComputeHash(bytes)); }
            finally { Array.Clear(bytes, 0, bytes.Length); }
         }
      }

      /// <summary>
      /// Best-effort construction of the sealed escrow envelope blob holding the
      /// base64 legacy key, sealed with the account's public key. Returns null if
      /// any step fails, without aborting the migration.
      /// </summary>
      private static string BuildSealedEscrowEnvelope(Account account, string legacyKeyPlaintext)
      {
         // Without the user's own public key there is nothing to seal with.
         if (string.IsNullOrEmpty(account.PublicKey))
         {
            return null;
         }

         byte[] deviceNativeBytes;
         try
         {
            // The same decoded public key bytes serve both as the manifest entry and as the
            // sealing key.
            deviceNativeBytes = Convert.FromBase64String(account.PublicKey);
         }
         catch (FormatException)
         {
            SysLog.Warn("Escrow build skipped: account.PublicKey is not valid base64.");
            return null;
         }

         string base64LegacyKey = null;
         // When the plaintext is empty, LegacyKey stays null and the envelope is still sealed.
         if (!string.IsNullOrEmpty(legacyKeyPlaintext))
         {
            var keyBytes = Encoding.UTF8.GetBytes(legacyKeyPlaintext);
            try { base64LegacyKey = Convert.ToBase64String(keyBytes); }
            finally { Array.Clear(keyBytes, 0, keyBytes.Length); }
         }

         try
         {
            var envelope = new PrimeEscrowEnvelope
            {
               LegacyKey = base64LegacyKey
            };
            envelope.Manifest.AddEntry(AlgId.X25519HpkeChaChaPoly, deviceNativeBytes, DateTime.UtcNow);
            return envelope.Seal(deviceNativeBytes);
         }
         catch (Exception ex)
         {
            SysLog.Warn(ex, "Escrow envelope seal failed; proceeding without escrow.");
            return null;
         }
      }

      /// <summary>
      /// Re-requests the account info and applies it via <c>Account.Refresh</c>,
      /// until the server reports <c>UltraSafePrime</c> or the timeout expires.
      /// </summary>
      private static async Task WaitForPrimeTypeAsync(Account account, int refreshTimeoutMs, CancellationToken ct)
      {
         Exception lastEx = null;
         var authService = AuthServiceFactory.Create();
         var deadline = DateTime.UtcNow.AddMilliseconds(refreshTimeoutMs);
         var delayMs = 250;

         while (true)
         {
            // At least one refresh is always attempted, because the deadline is checked only after
            // each try.
            ct.ThrowIfCancellationRequested();
            try
            {
               var accountInfoResult = await Task.Run(
                  () => authService.GetAccountInfoResultForUser(account.Credentials), ct);
               await Task.Run(() => account.Refresh(accountInfoResult), ct);
               if (account.SecurityType == SecurityType.UltraSafePrime)
               {
                  return;
               }
               // A successful refresh that is not yet Prime clears any earlier error, so a later
               // timeout carries no stale inner exception.
               lastEx = null;
            }
            catch (Exception ex)
            {
               lastEx = ex;
            }

            if (DateTime.UtcNow >= deadline)
            {
               if (lastEx != null)
               {
                  throw new TimeoutException(
                     "Account type refresh timeout after Prime migration.", lastEx);
               }
               throw new TimeoutException(
                  "Account type refresh timeout after Prime migration.");
            }

            await Task.Delay(delayMs, ct);
            // The delay doubles up to a 4000 ms cap: 250, 500, 1000, 2000, 4000, 4000 and so on,
            // until the 30000 ms deadline passes.
            delayMs = Math.Min(delayMs * 2, 4000);
         }
      }
   }
}
