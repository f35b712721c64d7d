using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;

namespace VALSAFEN.Client.Core.SDK
{
    /// <summary>
    /// The callback channels of the SDK clients, one per sign-in token. A call goes to the
    /// channels of one identity (its token) or of one account login; a channel whose call fails
    /// (the client has gone) is dropped.
    /// </summary>
    public class CallbackManager
    {
        private readonly List<CallbackHolder> _callbacks = new List<CallbackHolder>();
        private readonly object _sync = new object();

        public CallbackManager(SdkAuthProvider sdkAuthProvider)
        {
            SdkAuthProvider = sdkAuthProvider;
        }

        public SdkAuthProvider SdkAuthProvider { get; }

        /// <summary>
        /// A second subscription under the same token and login replaces the first.
        /// </summary>
        public void AddCallback(CallbackHolder holder)
        {
            lock (_sync)
            {
                _callbacks.Remove(holder);
                _callbacks.Add(holder);
            }
        }

        public void RemoveCurrentCallback(IdentityContract identity)
        {
            lock (_sync)
                _callbacks.RemoveAll(h => h.Token == identity?.SdkToken);
        }

        public void SendCallbacks(Action<INorvolorSdkCallback> call, IdentityContract identity)
        {
            Send(h => h.Token == identity?.SdkToken, c => { call(c); return true; });
        }

        public void SendCallbacks(Action<INorvolorSdkCallback> call, string login)
        {
            Send(h => IsLogin(h, login), c => { call(c); return true; });
        }

        /// <summary>
        /// Returns the answer of each channel of the login that answered.
        /// </summary>
        public IList<KeyValuePair<CallbackHolder, T>> SendCallbacks<T>(Func<INorvolorSdkCallback, T> call, string login)
        {
            return Send(h => IsLogin(h, login), call);
        }

        private static bool IsLogin(CallbackHolder holder, string login)
        {
            return string.Equals(holder.Login, login, StringComparison.InvariantCultureIgnoreCase);
        }

        private static bool IsChannelGone(Exception e)
        {
            return (e is CommunicationException && !(e is FaultException)) || e is TimeoutException || e is ObjectDisposedException;
        }

        private IList<KeyValuePair<CallbackHolder, T>> Send<T>(Func<CallbackHolder, bool> match, Func<INorvolorSdkCallback, T> call)
        {
            CallbackHolder[] targets;
            lock (_sync)
                targets = _callbacks.Where(match).ToArray();

            var answers = new List<KeyValuePair<CallbackHolder, T>>();
            foreach (CallbackHolder holder in targets)
            {
                try
                {
                    answers.Add(new KeyValuePair<CallbackHolder, T>(holder, call(holder.Callback)));
                }
                catch (Exception e) when (IsChannelGone(e))
                {
                    lock (_sync)
                        _callbacks.Remove(holder);
                }
            }
            return answers;
        }
    }
}
