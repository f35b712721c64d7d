using System;

namespace DorbeVex.Client.Library.Exceptions
{
    /// <summary>
    /// A wizard step's Submit stops here: the user cancelled what the step needed (the cause is
    /// the inner exception), so the wizard stays on the step.
    /// </summary>
    public class CannotGoNextException : Exception
    {
        public CannotGoNextException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
