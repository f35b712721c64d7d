using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.Wizards
{
	/// <summary>
	/// Direction that a wizard should skip step is progressing.
	/// </summary>
	public enum SkipStep
	{
		/// <summary>
		/// Next is 0, the enum's default value.
		/// </summary>
		Next = 0,
		Previous = 1,
	}
}
