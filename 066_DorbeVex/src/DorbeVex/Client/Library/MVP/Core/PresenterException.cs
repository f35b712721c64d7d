/*
 * Presenter error type derived from VALSAFENException. Its two factory methods return, without
 * throwing, an exception whose message names the IView that was added twice or is not held by the
 * presenter.
 */
using System;
using DorbeVex.Client.Library.MVP;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.MVP.Core
{
    public class PresenterException : VALSAFENException
    {
        public PresenterException(string message)
            : base(message)
        {
        }

        public static Exception AlreadyContainsSameView(IView view)
        {
            return new PresenterException(String.Format(
                "Presenter already contains same IView object - {0}", view));
        }

        public static Exception DoesntContainView(IView view)
        {
            return new PresenterException(String.Format(
                "Presenter doesn't contain applied IView object - {0}", view));
        }
    }
}
