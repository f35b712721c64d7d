/*
 * Gives access to account-level web operations. It holds one IWebBinding, picked through the
 * static factories, and for each operation creates a fresh InfiniscaleServer from the given
 * credentials and that binding, then delegates to it. No server object is kept between calls, so
 * each method depends only on its arguments and the stored binding. SetUltraSafeMax derives a
 * secret hash locally from the pass phrase before it requests the security-type change.
 */
using System;
using System.Security;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Client.Core.Web.SignUp;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Web
{
    public class WebAccess
    {
        public WebAccess(IWebBinding binding)
        {
            Guard.AgainstNull(binding, nameof(binding));
            Binding = binding;
        }

        public IWebBinding Binding { get; }

        public static WebAccess QA()
        {
            return New(WebBinding.QA(false));
        }

        public static WebAccess Live()
        {
            return New(WebBinding.Live(null, null, false));
        }

        /// <summary>
        /// Only the infiniscale server address is set. The backup, upload, central management and
        /// email addresses are null, and the SSL flag is false.
        /// </summary>
        public static WebAccess New(string infiniscaleServer)
        {
            return new WebAccess(new WebBinding(infiniscaleServer, null, null, null, null, false));
        }

        public static WebAccess New(string infiniscaleServer, string backupServer, string uploadServer, 
                                    string centralManagementServer, string emailServer, bool uploadViaSsl)
        {
            // Same parameter order as the WebBinding constructor.
            return New(new WebBinding(infiniscaleServer, backupServer, uploadServer, centralManagementServer, emailServer, uploadViaSsl));
        }

        public static WebAccess New(IWebBinding binding)
        {
            return new WebAccess(binding);
        }

        /// <summary>
        /// The credentials go both to the server constructor and to GetAccountInfo, and mfaPin is
        /// passed through unchanged.
        /// </summary>
        public IInfiniscaleAccount GetAccountInfo(Credentials credentials, IAppInfo appInfo, string mfaPin, CancellationToken cToken)
        {
            var server = new InfiniscaleServer(credentials, Binding);
            return server.GetAccountInfo(credentials, appInfo, mfaPin, cToken);
        }

        /// <summary>
        /// Unlike the other operations, only the server constructor receives the credentials here.
        /// </summary>
        public string GetAuthToken(Credentials credentials, CancellationToken cToken)
        {
            var server = new InfiniscaleServer(credentials, Binding);
            return server.GetAuthToken(cToken);
        }
        
        public void SignUp(Credentials credentials, Trial trial, CancellationToken cToken)
        {
            var server = new InfiniscaleServer(credentials, Binding);
            server.SignUp(credentials, trial, cToken);
        }

        public void SetUltraSafeMax(Credentials credentials, SecureString passPhrase, CancellationToken cToken)
        {
            var server = new InfiniscaleServer(credentials, Binding);
            // The pass phrase is converted to a plain string and protected with ProtectString.
            // LocalEncKey then derives the secret hash from the server, the login and that
            // protected key.
            var ultraSafeKey = ProtectString.Protect(passPhrase.ToInsecureString());
            var secureHash = new LocalEncKey(server, credentials.Login, ultraSafeKey).GetSecretHash();
            // Only the derived hash, never the pass phrase itself, is sent with the UltrasafeMax
            // change.
            server.ChangeSecureType(SecurityType.UltrasafeMax, secureHash, cToken);
        }

        public RequestPinInfo RequestPin(Credentials credentials, CancellationToken cToken)
        {
            var server = new InfiniscaleServer(credentials, Binding);
            // Sends the token already held in credentials.AuthToken rather than the login details.
            return server.RequestPin(credentials.AuthToken, cToken);
        }
    }
}
