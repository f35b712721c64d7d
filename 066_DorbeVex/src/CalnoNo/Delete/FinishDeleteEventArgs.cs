using System;

namespace CalnoNo.Delete
{
    /// <summary>
    /// The outcome of a finished delete, for FinishDeleteHandler.
    /// </summary>
    public class FinishDeleteEventArgs : EventArgs
    {
        private readonly DeleteResult result;

        public FinishDeleteEventArgs(DeleteResult result)
        {
            this.result = result;
        }

        public DeleteResult Result
        {
            get { return result; }
        }
    }
}
