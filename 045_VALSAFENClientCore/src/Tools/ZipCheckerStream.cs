using System;
using System.IO;
using Integration.ZipLib;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Tools
{
    /// <summary>
    /// Keeps the tail of a written zip stream so that its footers can be checked.
    /// </summary>
    public class ZipCheckerStream : CyclicStream
    {
        /// <summary>
        /// Holds only a bounded tail of the written data, enough to check the zip footer at the end
        /// of the stream.
        /// </summary>
        public ZipCheckerStream(Stream output = null) : base(1.KBInt(), 1000, output)
        {
        }

        public void CheckIsZipValid()
        {
            try
            {
                ZipCheckerTool.ValidateZipFooters(new MemoryStream(ToArray()), CutOffset);
            }
            catch (Exception e)
            {
                // Any validation failure is rethrown as InvalidZipFooterException, keeping the
                // original as the inner exception.
                throw new InvalidZipFooterException(e.Message, e);
            }
        }
    }
}
