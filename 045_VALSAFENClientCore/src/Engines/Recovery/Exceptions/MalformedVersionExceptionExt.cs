using System;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions
{
    public static class MalformedVersionExceptionExt
    {
        /// <summary>
        /// True when the exception, or one of its inner exceptions, says the downloaded data itself
        /// is broken (bad zip or deflate data), so downloading the version again will not help.
        /// </summary>
        public static bool IsMalformedVersionException(this Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (e is ZipException || e is ZlibException || e is InvalidDataException)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
