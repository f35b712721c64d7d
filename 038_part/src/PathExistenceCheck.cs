/*
 * Checks whether a path exists as a directory or file, and returns whether that result matches an
 * equal or not-equal comparison.
 */
using System.IO;
using Ionic;

internal sealed class PathExistenceCheck : PathCheckBase
{
    internal override bool PathExists(string filename)
    {
        var msg = "filename({0})";
        _Trace(msg, filename);
        // 'D' tests directories and anything else tests files; with any operator other than
        // EqualTo, a missing path returns true.
        return   (this.TypeOfTest == 'D') ?
            ( Directory.Exists(filename) == (this.Operator == ComparisonOperator.EqualTo) ) :
            ( File.Exists(filename) == (this.Operator == ComparisonOperator.EqualTo) );
    }
}
