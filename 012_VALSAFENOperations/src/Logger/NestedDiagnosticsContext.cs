namespace Operations.Logger
{
    /// <summary>
    /// The nested diagnostics context that a logger factory and the log manager carry; nothing
    /// pushes onto it yet.
    /// </summary>
    public class NestedDiagnosticsContext
    {
    }
}
