/*
 * Builds and throws typed WCF faults: each public factory creates a FaultException<T> that carries
 * a detail contract and a reason, then throws it. The declared FaultException return is therefore
 * never reached, and callers can write throw FaultTools.X(). Where an exception is passed, its
 * message replaces the default reason text. MethodCallFailed flattens aggregate exceptions and
 * joins the whole inner-exception chain through GetAllMessages, which walks that chain with the
 * private FromHierarchy helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace VALSAFEN.SDK.Contracts.Faults
{
    public static class FaultTools
    {
        public static FaultException InvalidContractData(String message)
        {
            throw new FaultException<InvalidContractData>(new InvalidContractData{ Message = message }, message);
        }

        public static FaultException NotSignedIn()
        {
            throw new FaultException<NotSignedIn>(new NotSignedIn(), "Calling this method requires authorization");
        }

        public static FaultException InvalidUserNameOrPassword(Exception ex = null)
        {
            var faultReason = ex == null ? new FaultReason("Invalid User Name or Password") : new FaultReason(ex.Message);
            throw new FaultException<InvalidUsernameOrPassword>(new InvalidUsernameOrPassword(), faultReason);
        }

        public static FaultException AccountNotActive(Exception ex = null)
        {
            var faultReason = ex == null ? new FaultReason("Account is not active") : new FaultReason(ex.Message);
            throw new FaultException<AccountNotActive>(new AccountNotActive(), faultReason);
        }
        public static FaultException MethodCallFailed(Exception ex = null)
        {
            // Flattening first lifts nested aggregates, so the InnerException followed below is
            // the first non-aggregate inner exception.
            if (ex is AggregateException exception)
                ex = exception.Flatten();
            // For example, an exception A with an inner exception B gives a reason of A, then a
            // newline, then B.
            var faultReason = ex == null ? new FaultReason("Method call failed") : new FaultReason(ex.GetAllMessages());
            throw new FaultException<MethodCallFailed>(new MethodCallFailed { Message = faultReason.ToString() }, faultReason);
        }

        public static FaultException ServiceIsBusy()
        {
            throw new FaultException<ServiceIsBusy>(new ServiceIsBusy());
        }

        public static FaultException SdkIsStopped(string message)
        {
            // A null or empty message falls back to the default text.
            var faultReason = String.IsNullOrEmpty(message) ? new FaultReason("SDK is stopped") : new FaultReason(message);
            throw new FaultException<SDKIsStopped>(new SDKIsStopped {}, faultReason);
        }

        #region Methods

        static IEnumerable<TSource> FromHierarchy<TSource>(
            this TSource source,
            Func<TSource, TSource> nextItem,
            Func<TSource, bool> canContinue)
        {
            // The walk stops at the first item that fails canContinue, and that item is not
            // yielded.
            for (var current = source; canContinue(current); current = nextItem(current))
            {
                yield return current;
            }
        }

        static IEnumerable<TSource> FromHierarchy<TSource>(
            this TSource source,
            Func<TSource, TSource> nextItem) where TSource : class
        {
            return FromHierarchy(source, nextItem, s => s != null);
        }

        /// <summary>
        /// A null exception gives an empty string, because the walk yields nothing.
        /// </summary>
        public static string GetAllMessages(this Exception exception)
        {
            var messages = exception.FromHierarchy(ex => ex.InnerException)
                .Select(ex => ex.Message);
            return String.Join(Environment.NewLine, messages);
        }

        #endregion
    }
}
