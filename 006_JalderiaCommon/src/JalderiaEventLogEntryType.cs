namespace Jalderia.Common {
    /// <summary>
    /// Specifies that the entry is an error, warning, informational, success 
    /// audit, or failure audit message.
    /// </summary>
    public enum JalderiaEventLogEntryType {
        /// <devdoc>
        /// Unknown entry.
        /// </devdoc>
        Unknown = 0,
        /// <devdoc>
        /// Error entry.
        /// </devdoc>
        Error = 1,
        /// <devdoc>
        /// Warning entry.
        /// </devdoc>
        Warning = 2,
        /// <devdoc>
        /// Informational entry.
        /// </devdoc>
        Information = 4,
        /// <devdoc>
        /// Success audit entry.
        /// </devdoc>
        SuccessAudit = 8,
        /// <devdoc>
        /// Failure audit entry.
        /// </devdoc>
        FailureAudit = 16,
    }
}
