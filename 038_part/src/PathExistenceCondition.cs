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
        cx(fmt, new object[] { filename });
        // Only 'D' checks for a directory; any other value of ep checks for a file.
        bool rv = (ep == 'D') ? Directory.Exists(filename) : File.Exists(filename);
        // Any operator other than EqualTo negates the result, so the rule matches when the path
        // does not exist.
        if (eq != Ionic.ComparisonOperator.EqualTo)
        {
            rv = !rv;
        }
        return rv;
    }
}
