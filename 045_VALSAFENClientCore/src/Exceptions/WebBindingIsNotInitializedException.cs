using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// A web service was asked of WS before WS.Binding was set.
    /// </summary>
    [Serializable]
    public class WebBindingIsNotInitializedException : VALSAFENException
    {
        public WebBindingIsNotInitializedException() : base("WS.Binding is not set.") { }
        protected WebBindingIsNotInitializedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
