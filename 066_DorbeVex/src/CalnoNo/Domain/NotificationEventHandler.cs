namespace CalnoNo.Domain 
{
    /// <summary>
    /// Raised with the node that changed, which may be a file or a directory.
    /// </summary>
    public delegate void NotificationEventHandler(Node sender);
    // Nodes may be files or directories


}
