#region using

using System;

#endregion

namespace Jalderia.ObjectModel.SibStorage
{
	/// <summary>
	/// Type of validation
	/// </summary>
	[Serializable]
	public enum ValidationLevel
	{
		/// <summary>
		/// Low
		/// </summary>
		Low,
		/// <summary>
		/// High
		/// </summary>
		High,
	}

	/// <summary>
	/// Validation result
	/// </summary>
	[Serializable]
	public struct ValidationResult
	{
		/// <summary>
		/// Block status
		/// </summary>
		public BlockStatus Status;
	}

}
