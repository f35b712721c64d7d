#define TRACE

using System.IO;

/// <summary>
/// Selection criterion that matches when a path exists as a file or directory
/// </summary>
internal sealed class PathEvaluator : FilterBase
{
  internal override bool EvaluatePath(string path)
  {
    string format = ResourceStrings.rl(1442298799);
    bool result;
    object[] args = new object[1];
    args[0] = path;
    _Trace(format, args);
    // Only 'D' selects a directory test; any other value of TypeOfTest tests for a file, so a directory
    // path then never matches.
    result = TypeOfTest == 'D' ? Directory.Exists(path) : File.Exists(path);
    // Every operator other than EqualTo inverts the result.
    if (Operator != Ionic.ComparisonOperator.EqualTo) {
      result = !result;
    }
    return result;
  }
}
