/*
 * Process-wide entry point for creating typed web service clients through one static binding.
 * Binding must be assigned before either Init is called, otherwise Init throws. The setter rejects
 * null, so once assigned the binding cannot be cleared.
 */
using System;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Web
{
    public static class WS
    {
        private static IWebBinding _binding;
        public static IWebBinding Binding
        {
            get { return _binding; }
            set { _binding = value ?? throw new ArgumentNullException("value"); }
        }

        public static IWebService<T> Init<T>()
        {
            if (_binding == null)
                throw new WebBindingIsNotInitializedException();
            // Passes null for the attempt count and leaves its meaning to the binding. The
            // overload below passes the caller's count instead.
            return _binding.Init<T>(null);
        }

        public static IWebService<T> Init<T>(int attempts)
        {
            if (_binding == null)
                throw new WebBindingIsNotInitializedException();
            return _binding.Init<T>(attempts);
        }
    }
}
