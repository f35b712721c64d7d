/*
 * Serializable selection of items by path, recursion flag and search filter. After
 * deserialization, a null filter is replaced by SearchFilter.Empty, so the filter is never left
 * null.
 */
using System;
using System.Runtime.Serialization;

namespace Jalderia.Base
{
	[Serializable]
	public class MetaItemSelection
	{
		public SearchFilter filter = SearchFilter.Empty;

		public string[] path;

		public bool recursive;

		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			if (filter == null)
				filter = SearchFilter.Empty;
		}
	}
}
