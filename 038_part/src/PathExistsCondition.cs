/*
 * Tests whether a file or directory exists at a path, traces the path, and negates the answer
 * unless the operator is equality.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Ionic;

internal sealed class PathExistsCondition : ConditionBase
{
	internal override bool EvaluatePath(string path)
	{
		string text = StringCatalog.GetString(-195432371);
		bool result;
		object[] array = new object[1];
		array[0] = path;
		WriteTrace(text, array);
		// Only 'D' checks directories; File.Exists returns false for a directory path.
		result = ((ObjectType == 'D') ? Directory.Exists(path) : File.Exists(path));
		if (Operator != ComparisonOperator.EqualTo)
		{
			result = !result;
		}
		return result;
	}
}
