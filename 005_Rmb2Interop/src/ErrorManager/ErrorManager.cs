namespace Rmb2.Interop.ErrorManager
{
    using System;
    using System.Linq;
    using PublicTypes.NativeEnums;

    /// <summary>
    /// Texts of rmb2lib result codes and of call parameters, for error messages.
    /// </summary>
    public static class ErrorManager
    {
        public static string GetErrorDescription(Rmb2ResultCode errorCode)
        {
            switch (errorCode)
            {
                case Rmb2ResultCode.RMB2_RESULT_SUCCESS:
                    return "The operation completed successfully";
                case Rmb2ResultCode.RMB2_BUFFER_TOO_SMALL:
                    return "The buffer is too small";
                case Rmb2ResultCode.RMB2_VOLUME_FIND_ERROR:
                    return "Cannot find volumes";
                default:
                    return string.Format("Unknown error ({0})", errorCode);
            }
        }

        /// <summary>
        /// The values, comma separated; null values read "null".
        /// </summary>
        public static string ValueToString(object[] values)
        {
            return values == null ? string.Empty : string.Join(", ", values.Select(value => value == null ? "null" : value.ToString()));
        }
    }
}
