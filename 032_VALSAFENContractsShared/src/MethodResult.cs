using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Shared
{
    /// <summary>
    /// Represents data structure that is returned by all WebMethods.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "dorbevex.com")]
    [XmlType(Namespace = "dorbevex.com", TypeName = "MethodResultContract")]
    [DebuggerDisplay("Result:[{Result}], Code:[{Code}], Message:[{Message}]")]
    public class MethodResult
    {
        /// <summary>
        /// Gets or sets the state of performed operation. Small integer value.
        /// Supposed to be mapped into <see cref="ResultCode"/> structure in code of client.
        /// </summary>
        /// <value>The error number.</value>
        [DataMember]
        public int Result { get; set; }

        /// <summary>
        /// Gets or sets the extended code, whose meaning depends on <see cref="Result" />.
        /// </summary>
        /// <value>The error code.</value>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the human-readable message to be displayed.
        /// Message can be empty if we should rely on code only and not
        /// display any additional details.
        /// </summary>
        /// <value>The message.</value>
        [DataMember]
        public string Message { get; set; }


        /// <summary>
        /// Result converted to enum value
        /// </summary>
        public ResultCode ResultCode
        {
            // Plain cast with no range check: a Result value not defined in ResultCode still
            // yields an enum value, and its Description falls back to the number's text.
            get { return (ResultCode)Result; }
        }


        /// <summary>
        /// Combines <see cref="ResultCode" /> description and <see cref="Message" />
        /// into single message and returnes it as single string.
        /// </summary>
        public string Description()
        {
            // With an empty or null Message only the code description is returned, so no trailing
            // newline appears.
            if (!String.IsNullOrEmpty(Message))
                return String.Format("{0}{1}{2}", ResultCode.Description(), Environment.NewLine, Message);
            else
                return ResultCode.Description();
        }

        public bool IsSuccess()
        {
            // Only ResultCode.Success counts as success, so Result must be exactly the integer of
            // Success.
            return ResultCode.IsSuccess();
        }

        public override string ToString()
        {
            return string.Format("Result = [{0}], Code = [{1}], Message = [{2}], ResultCode = [{3}, {4}]", Result, Code, Message, ResultCode, ResultCode.Description());
        }
    }
}
