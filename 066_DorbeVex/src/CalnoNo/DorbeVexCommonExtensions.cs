// DorbeVex.Common.Extensions: the library's own generic delegates from before System.Action and
// System.Func took two arguments (its Func names the result first), which the first commit does
// not hold. Only the forms that are called.
namespace DorbeVex.Common.Extensions
{
	public delegate void Action();

	public delegate void Action<T>(T argument);

	public delegate void Action<T1, T2>(T1 argument1, T2 argument2);

	public delegate TResult Func<TResult, T>(T argument);
}
