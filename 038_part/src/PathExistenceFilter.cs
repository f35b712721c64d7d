/*
 * Tests whether a path exists, as a directory when TargetKind is 'D' and otherwise as a file,
 * tracing the path first.
 */
#define TRACE

using Ionic;

internal sealed class PathExistenceFilter : TraceFilterBase
{
    internal override bool PathExists(string path)
    {
        string message = LocalizedStrings.GetString(1586021679);
        bool exists;
        object[] args = new object[1];
        args[0] = path;
        TraceLine(message, args);
        exists = TargetKind == 'D' ? System.IO.Directory.Exists(path) : System.IO.File.Exists(path);
        // Any operator other than EqualTo inverts the result, so a missing path then returns true.
        if (Operator != ComparisonOperator.EqualTo)
        {
            exists = !exists;
        }
        return exists;
    }
}
