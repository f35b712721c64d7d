using Rmb2.Interop.PublicTypes.NativeEnums;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Rmb2.Interop.ErrorManager
{
    /// <summary>
    /// Carries a native result code next to the message and keeps it across serialization.
    /// </summary>
    [Serializable]
    public class RmbException : ApplicationException
    {
        private readonly Rmb2ResultCode errorCode = Rmb2ResultCode.RMB2_UNKNOWN_ERROR;

        public RmbException()
        {
        }

        /// <summary>
        /// The message is built from the code's description and customMessage; CustomMessage keeps
        /// the raw text apart from it.
        /// </summary>
        public RmbException(string customMessage, Rmb2ResultCode errorCode, object[] parameters)
            : base(FormatMessage(errorCode, customMessage))
        {
            this.errorCode = errorCode;
            MethodCallerParams = parameters;
            CustomMessage = customMessage;
        }

        public RmbException(Rmb2ResultCode errorCode, params object[] parameters)
            : this((string)null, errorCode, parameters)
        {
        }

        public RmbException(string message)
            : this(message, Rmb2ResultCode.RMB2_UNKNOWN_ERROR, null)
        {
        }

        /// <summary>
        /// No custom message is passed, so the message is the code's description alone.
        /// </summary>
        public RmbException(Exception innerException, Rmb2ResultCode errorCode, params object[] parameters)
            : base(
                FormatMessage(errorCode, null)
                , innerException is AggregateException ? innerException : new RmbException(innerException))
        {
            this.errorCode = errorCode;
            MethodCallerParams = parameters;
        }

        /// <summary>
        /// Create a new RmbException with custom exception message.
        /// </summary>
        /// <param name="customMessage"></param>
        /// <param name="innerException"></param>
        public RmbException(string customMessage, Exception innerException, params object[] parameters)
            : base(customMessage,
                   innerException is AggregateException ? innerException : new RmbException(innerException))
        {
            MethodCallerParams = parameters;
        }

        /// <summary>
        /// Create a new RmbException from a generic C# Exception
        /// </summary>
        /// <param name="e"></param>
        public RmbException(Exception e)
            : base(e.Message, new Exception(e.ToString()))
        {
        }

        /// <summary>
        /// Deserialize this exception
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RmbException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                errorCode = (Rmb2ResultCode) info.GetValue("errorCode", typeof (Rmb2ResultCode));
            }
            catch
            {
                // When no error code can be read back, the value falls to RMB2_RESULT_SUCCESS, not
                // to the RMB2_UNKNOWN_ERROR the field starts with, so a deserialized exception can
                // report success.
                errorCode = Rmb2ResultCode.RMB2_RESULT_SUCCESS;
            }
        }
        /// <summary>
        /// 方法传入参数
        /// </summary>
        public object[] MethodCallerParams { get; set; }

        /// <summary>
        /// 用户自定义信息
        /// </summary>
        public string CustomMessage { get; set; }

        /// <summary>
        /// Errorcode of native method
        /// </summary>
        public Rmb2ResultCode ErrorCode
        {
            get { return errorCode; }
        }

        /// <summary>
        /// Returns the data needed to serialize this exception
        /// </summary>
        /// <param name="info">The serialization info to receive the data</param>
        /// <param name="context">The serialization context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key "errorCode" must match the name read back in the deserializing constructor,
            // or the code is lost on the round trip.
            info.AddValue("errorCode", errorCode);
        }

        /// <summary>
        /// Create a message for the user based on the error code
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        private static string FormatMessage(Rmb2ResultCode errorCode, string customMessage)
        {
            // A null or empty custom message gives the bare error description; otherwise it is
            // appended in brackets, as "description [custom]".
            if (!string.IsNullOrEmpty(customMessage)) 
                return string.Format("{0} [{1}]", ErrorManager.GetErrorDescription(errorCode), customMessage);
            else
            {
                return ErrorManager.GetErrorDescription(errorCode);
            }
        }
    }
}
