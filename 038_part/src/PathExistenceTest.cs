#define TRACE

#pragma warning disable 1591

internal sealed class PathExistenceTest : TracingFilterBase
{
 internal override bool EvaluatePath(string path)
 {
 string message = ResourceStrings.rl(-1496943083);
 bool exists;
 object[] args = new object[1];
 args[0] = path;
 _Trace(message, args);
 // Any value of TypeOfTest other than 'D' tests for a file, so a missing file and a folder both give
 // false.
 exists = TypeOfTest == 'D' ? System.IO.Directory.Exists(path) : System.IO.File.Exists(path);
 // Every operator except EqualTo inverts the result, not only NotEqualTo.
 if (Operator != Ionic.ComparisonOperator.EqualTo)
 {
 exists = !exists;
 }
 return exists;
 }
}
