using System;
using System.Runtime.Serialization;

namespace Jalderia.Base
{
	/// <summary>
	/// Specifies installation parameters and target.
	/// </summary>
	[Serializable]
	public class InstallationParameters
	{
		/// <summary>
		/// Installation action that needs to be performed.
		/// </summary>
		public InstallationActions behavior;
		/// <summary>
		/// Path to installation client executables.
		/// </summary>
		public string installationClientPath;
		/// <summary>
		/// Computers on which installation needs to be performed.
		/// </summary>
		public Guid[] destination;

		/// <summary>
		/// Search filter for the destination metaitems
		/// </summary>
		[OptionalField]
		public SearchFilter filter = SearchFilter.Empty;

		/// <summary>
		/// The filter is marked optional, so data serialized without it leaves the field null. The
		/// field initializer does not run on deserialization.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// Guarantees callers a non-null filter after deserialization, the same value a new
			// instance gets.
			if (filter == null) filter = SearchFilter.Empty;
		}
	}
}
