using VALSAFEN.Client.Core.Engines.Domain;
using System;
using System.IO;

namespace DorbeVex.Client.Library.Core
{
	public class DataUnitPath
	{
		private readonly string[] partNames;
		private readonly int tailIndex;

		public static readonly char[] Separator = new[] {Path.DirectorySeparatorChar};
		public static readonly char SeparatorChar = Path.DirectorySeparatorChar;

		/// <summary>
		/// Splits a path into its non-empty parts and remembers the last one. Repeated or edge
		/// separators are dropped, so "a\\b\" gives ["a", "b"].
		/// </summary>
		public DataUnitPath(string path)
		{
			// An empty string is rejected with the same exception as null.
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");

			partNames = path.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
			// A path made only of separators leaves no parts.
			if (partNames.Length == 0)
				throw new ArgumentException("path");

			tailIndex = partNames.Length - 1;
		}

		public string Tail { get { return partNames[tailIndex]; } }

		public string[] Subpathes { get { return partNames; } }

		/// <summary>
		/// Search for unit by path,
		/// if it is not found returns null.
		/// Slow.
		/// Runs in O(path.Length) time.
		/// </summary>
		/// <param name="root">The tree root</param>
		/// <returns>The requested {@link DataUnit} or null</returns>
		public DataUnit Find(DataUnit root)
		{
			if (root == null)
				throw new ArgumentNullException("root");

			// the first must be the same
			if (!root.Name.Equals(partNames[0], StringComparison.OrdinalIgnoreCase))
				return null;

			// Parts are compared case-insensitively. The walk stops with null at the first missing
			// part.
			return Find(root, 0, tailIndex + 1);
		}

		private DataUnit Find(DataUnit unit, int index, int len)
		{
			// The index is advanced before use, so the walk starts at part 1 because part 0 was
			// already matched against the root.
			if (++index == len || unit == null)
				return unit;

			return Find(unit[partNames[index]], index, len);
		}

		public DataUnit FindOrCreate(DataUnit root,
			IPathBuilder builder)
		{
			if (root == null)
				throw new ArgumentNullException("root");
			if (builder == null)
				throw new ArgumentNullException("builder");

			// the first must be the same
			return root.Name.Equals(partNames[0], StringComparison.OrdinalIgnoreCase)
				? FindOrCreate(root, builder, 0, tailIndex + 1) // 0 !!!
				: FindOrCreate(root, builder, -1, tailIndex + 1); // -1 !!!
		}

		private DataUnit FindOrCreate(DataUnit unit, IPathBuilder builder, int index, int len)
		{
			if (++index == len)
				return unit;

			var name = partNames[index];
			var sub = unit[name];
			if (sub == null)
			{
				// The last argument is true only for the tail part. For ["a", "b"] created under a
				// foreign root, "a" gets false and "b" gets true.
				sub = builder.NewDataUnit(name, index, index + 1 == len);
				unit.Add(sub);
			}

			return FindOrCreate(sub, builder, index, len);
		}
	}
}
