/*
 * Runs a credential-based server call and, when it fails because the token is bad, renews the
 * token through the credentials provider and repeats the call once. A bad token is recognised in
 * two ways: as InvalidAuthTokenException, or as any other exception whose message carries the
 * server's wrapped invalid-password text. The cancellable overload checks cancellation before each
 * attempt and runs the plain overload on a thread-pool task, blocking until it ends.
 * ThrowIfInvalidPasswordError turns an error string into the exception that this retry path
 * catches.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Exceptions;
using Operations;
using Operations.Logger;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Secure
{
    public static class AuthHelper
    {
        private static readonly Operations.Logger.ILog Log = System.Context.I.LogManager.GetLog(typeof(AuthHelper));

        /// <summary>
        /// Only one renewal and retry is made, so an exception from the repeated call, or from
        /// RenewAuthToken itself, propagates to the caller. The compiler fills methodName with the
        /// caller's member name, which is used only to label the log operation.
        /// </summary>
        public static TResult CallWithTokenRenew<TResult>(Func<ICredentialsProvider, TResult> func,
            ICredentialsProvider credentialsProvider,
            [CallerMemberName] string methodName = null)
        {
            using (var op = Log.Operation($"CallWithTokenRenew '{methodName}'"))
            { 
                try
                {
                    return func.Invoke(credentialsProvider);
                }
                catch (InvalidAuthTokenException)
                {
                    op.Info("Invalid token exception occured. Token will be renewed.");

                    credentialsProvider.RenewAuthToken();

                    op.Debug("CallWithTokenRenew. Token renewed.");
                    return func.Invoke(credentialsProvider);

                }
                catch (Exception ex)
                {
                    op.Info(ex);

                    // Exceptions of other types are matched by message text. A message holding the
                    // server's wrapped invalid-password text gets the same renew-and-retry;
                    // anything else is rethrown with its stack kept.
                    if (IsInvalidPasswordMessage(ex.Message))
                    {
                        op.Info("Fault exception received form server - user not found or password is not valid. Token will be renewed.");

                        credentialsProvider.RenewAuthToken();

                        op.Debug("CallWithTokenRenew. Token renewed.");
                        return func.Invoke(credentialsProvider);
                    }

                    throw;
                }
            }
        }

        public static TResult CallWithTokenRenew<TResult>(Func<ICredentialsProvider, TResult> func,
            ICredentialsProvider credentialsProvider,
            CancellationToken cancel, [CallerMemberName] string methodName = null)
        {
            if (cancel.CanBeCanceled)
            {
                var result = default(TResult);
                Func<ICredentialsProvider, TResult> cancellableFunc = cp =>
                {
                    cancel.ThrowIfCancellationRequested();
                    return func(cp);
                };
                // The logging operation current on the calling thread is captured and set again
                // inside the task, so the nested call logs under the caller's operation.
                var parentOp = Operations.Operation.Current;
                Task.Run(() =>
                {
                    Operations.Operation.Current = parentOp;
                    return CallWithTokenRenew(cancellableFunc, credentialsProvider, methodName);
                }, cancel).ContinueWith(t => result = t.Result, cancel).Wait(cancel);
                // A cancellation already requested when the wait returns is raised here instead of
                // returning the result.
                cancel.ThrowIfCancellationRequested();
                return result;
            }
            return CallWithTokenRenew(func, credentialsProvider, methodName);
        }

        public static void ThrowIfInvalidPasswordError(string errorMsg)
        {
            if (IsInvalidPasswordError(errorMsg))
            {
                throw new InvalidAuthTokenException(errorMsg);
            }
        }

        private static bool IsInvalidPasswordMessage(string msg) => msg.Contains(@"Server was unable to process request. ---> User not found or password is not valid");
        private static bool IsInvalidPasswordError(string msg) => msg.Contains("User not found or password is not valid");
    }
}
