using System;

namespace Jalderia.Common
{
    /// <summary>
    /// A class that represent execution result of a method that uses out parameters. i.e. is used to make it's usage simpler. 
    /// </summary>
    /// <typeparam name="T">
    /// The result type
    /// </typeparam>
    [Serializable]
    public class JalderiaDirectioryResult<T>
    {
        /// <summary>
        /// isExecutionSuccess is stored apart from exception, so a result can be unsuccessful with
        /// no exception.
        /// </summary>
        public JalderiaDirectioryResult(T value, Exception exception, bool isExecutionSuccess)
        {
            this.Value = value;
            this.Exception = exception;
            this.IsExecutionSuccess = isExecutionSuccess;
        }

        /// <summary>
        /// Parameterless constructor for subclasses and serialization.
        /// </summary>
        protected JalderiaDirectioryResult() { }


        /// <summary>
        /// Gets the out value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Gets the exception that occured while executing the method.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Value is true means that error occured while execution the method
        /// </summary>
        public bool HasError { get { return this.Exception != null; } }

        /// <summary>
        /// Can only be set by the constructor or a subclass.
        /// </summary>
        public bool IsExecutionSuccess { get; protected set; }
    }
}
