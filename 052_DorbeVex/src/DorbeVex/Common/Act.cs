/*
 * Defers a throw: the condition is captured at construction, and With throws a new TException
 * built from the message only if that condition was true.
 */
using System;

namespace DorbeVex.Common
{
    public class Act
    {
        private readonly bool _assertion;

        internal Act(bool assertion)
        {
            _assertion = assertion;
        }

        public void With<TException>(string message) where TException : Exception
        {
            if (_assertion)
            {
                throw (TException)Activator.CreateInstance(typeof(TException), message);
            }
        }
    }

}
