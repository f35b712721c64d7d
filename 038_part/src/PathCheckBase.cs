using System.Diagnostics;
using Ionic;

/// <summary>
/// Base of the path criteria: what kind of path to test ('D' a folder, else a file), how to compare,
/// and a trace line for each test.
/// </summary>
internal abstract class PathCheckBase
{
    internal char TypeOfTest;
    internal ComparisonOperator Operator;

    internal abstract bool PathExists(string filename);

    protected void _Trace(string format, params object[] args)
    {
        Trace.WriteLine(string.Format(format, args));
    }
}
