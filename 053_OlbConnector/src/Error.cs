/*
 * Pairs a result code with an optional message; handlers return Ok() on success and a code plus
 * exception message on failure, and Program turns it into an exit code.
 */
namespace OlbConnector
{
    class Error
    {
        private ErrCode m_errCode;
        private string m_errMsg;

        /// <summary>
        /// Leaves the message null; Ok() and Program's exception path use this form.
        /// </summary>
        public Error(ErrCode errCode)
        {
            m_errCode = errCode;
        }

        public Error(ErrCode errCode, string errMsg)
        {
            m_errCode = errCode;
            m_errMsg = errMsg;
        }

        public static Error Ok()
        {
            return new Error(ErrCode.ErrOk);
        }

        public bool IsOk()
        {
            return m_errCode == ErrCode.ErrOk;
        }
        
        public bool IsErr()
        {
            return m_errCode != ErrCode.ErrOk;
        }

        public ErrCode GetErrCode()
        {
            return m_errCode;
        }

        public int GetErrCodeIntValue()
        {
            return (int)m_errCode;
        }

        public string GetErrMsg()
        {
            return m_errMsg;
        }
    }
}
