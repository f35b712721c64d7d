using System.IO;

/// <summary>
/// Criterion for includes/excludes based on whether a file or a
/// directory exists.
/// </summary>
internal sealed class PathExistenceCondition : ConditionBase
{
    internal override bool EvaluatePath(string filename)
    {
        string fmt = ResourceStrings.rl(-1265758961);
        _Trace(fmt, new object[] { filename });
        // Only 'D' checks for a directory; any other value of TypeOfTest checks for a file.
        bool rv = (TypeOfTest == 'D') ? Directory.Exists(filename) : File.Exists(filename);
        // Any operator other than EqualTo negates the result, so the rule matches when the path
        // does not exist.
        if (Operator != Ionic.ComparisonOperator.EqualTo)
        {
            rv = !rv;
        }
        return rv;
    }
}
