/*
 * Collects per-operation statistics in a tree of Item nodes and prints them as a text table. The
 * statistics cover calls, elapsed time, processed items, errors and running threads.
 * RegisterInStatistics finds or creates the node for an operation, nested under its parent
 * operation's node when that node exists, and counts a start on it. Item.Increment later records
 * the finished call. Report first deep-clones every root, which clears each source node's change
 * flag. It then flattens the clones, sizes columns from the widest values and writes the table to
 * the shared debug log and, optionally, the console. Report does nothing when no node changed
 * since the last clone, when statistics logging is off, or when there are no roots.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
//using VALSAFEN.Diagnostics;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;

namespace Operations
{
	public class OperationStatistics
	{
		/// <summary>
		/// Root nodes, keyed by title: the logger name, the member delimiter and the operation
		/// name, or just the operation name when there is no logger name.
		/// </summary>
		private readonly ConcurrentDictionary<string, Item> items = new ConcurrentDictionary<string, Item>();

		public OperationStatistics()
		{
		}

		/// <summary>
		/// Enumerating an Item yields only its direct children, ordered by operation name.
		/// </summary>
		public class Item : IEnumerable<Item>
		{
			private readonly int level;
			private readonly string loggerName;
			private readonly string operationName;
			private readonly Item parent;
			private readonly int threadId;
			/// <summary>
			/// Keyed by each child's FullName, which RegisterInStatistics builds the same way as
			/// its lookup title.
			/// </summary>
			private readonly ConcurrentDictionary<string, Item> children = new ConcurrentDictionary<string, Item>();
			private long calls;
			private int errors;

			/// <summary>
			/// Per-message error tally, filled only while debug logging is on; clones receive this
			/// same dictionary instance.
			/// </summary>
			private ConcurrentDictionary<string, int> errorsEx = new ConcurrentDictionary<string, int>();
			private long items;
			/// <summary>
			/// Counter behind child indexes, so the first child added gets Index 1, the second 2,
			/// and so on.
			/// </summary>
			private int maxChildIndex;
			private int maxThreadCount;
			private int threadCount;
			private long ticks;

			[SuppressMessage("ReSharper", "PrivateFieldCanBeConvertedToLocalVariable")]
			private int index;

			/// <summary>
			/// Starts true so that a newly created node makes the next Report print.
			/// </summary>
			private volatile bool haveChanges = true;

			public Item([CanBeNull] string loggerName, [NotNull] string operationName, [CanBeNull] Item parent)
			{
				this.loggerName = loggerName;
				this.operationName = operationName;
				this.parent = parent;

				// Level counts ancestors: a root is 0 and a child of a root is 1.
				while (parent != null)
				{
					level++;
					parent = parent.Parent;
				}

				threadId = Thread.CurrentThread.ManagedThreadId;
			}

			public TimeSpan Time => TimeSpan.FromTicks(ticks);

			public long Calls => calls;

			public long Items => items;

			public string FullName => loggerName.IsNullOrEmpty() ? operationName : loggerName + Constants.MemberDelimiter + operationName;

			public Item Parent => parent;

			public int Level => level;

			public int ThreadId => threadId;

			public string LoggerName => loggerName;

			public string OperationName => operationName;

			public int ChildrenCount => children.Count;

			public int ThreadCount => threadCount;

			public int MaxThreadCount => maxThreadCount;

			public int Errors => errors;

			public bool HaveChanges => haveChanges;

			public int Index => index;

			public int MaxChildIndex => children.Max(a => a.Value.Index);

			/// <summary>
			/// A node is "last" when it is a root or has the highest Index among its siblings, i.e.
			/// it was added most recently; this drives the tree glyphs.
			/// </summary>
			public bool IsLastChild => Parent == null || Index == Parent.MaxChildIndex;

			private void SetIndex(int value)
			{
				index = value;
			}

			public IEnumerator<Item> GetEnumerator()
			{
				foreach (var item in children.Values.OrderBy(a => a.operationName))
				{
					yield return item;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Called once per started call; raises the running-thread count and the recorded peak.
			/// </summary>
			public void StartNew()
			{
				var value = Interlocked.Increment(ref threadCount);
				Interlocked.Exchange(ref maxThreadCount, Math.Max(value, maxThreadCount));
				haveChanges = true;
			}

			/// <summary>
			/// Counterpart of StartNew: lowers the running-thread count, adds the elapsed ticks and
			/// processed items, and counts one finished call.
			/// </summary>
			public void Increment(TimeSpan time, long items)
			{
				var value = Interlocked.Decrement(ref threadCount);
				Interlocked.Exchange(ref maxThreadCount, Math.Max(value, maxThreadCount));
				Interlocked.Add(ref ticks, time.Ticks);
				Interlocked.Increment(ref calls);
				Interlocked.Add(ref this.items, items);

				haveChanges = true;
			}

			public bool TryGetItem(string key, out Item item)
			{
				var result = children.TryGetValue(key, out item);
				return result;
			}

			/// <summary>
			/// Only a newly inserted child gets the next index; a duplicate key keeps the existing
			/// child, but the change flag is still set.
			/// </summary>
			public bool TryAdd(Item item)
			{
				var result = children.TryAdd(item.FullName, item);
				if (result)
				{
					var value = Interlocked.Increment(ref maxChildIndex);
					item.SetIndex(value);
				}

				haveChanges = true;
				return result;
			}

			/// <summary>
			/// Clears time, calls and items only; errors and thread counts survive a reset.
			/// </summary>
			public void Reset()
			{
				Interlocked.Exchange(ref ticks, 0);
				Interlocked.Exchange(ref calls, 0);
				Interlocked.Exchange(ref items, 0);

				haveChanges = true;
			}

			/// <summary>
			/// The error total always grows; the per-message tally starts at 1 and is incremented
			/// on repeats.
			/// </summary>
			public void Error([NotNull] string message)
			{
				Interlocked.Increment(ref errors);

				if (Operation.SharedLog.IsDebugEnabled)
				{
					// add only logging is set on high level
					if (!errorsEx.TryAdd(message, 1))
					{
						errorsEx[message]++;
					}
				}

				haveChanges = true;
			}

			/// <summary>
			/// Copies this node's counters and Index into a new node under the given parent and
			/// clones the children recursively with the same keys. It clears this node's change
			/// flag, which is what lets a later Report skip unchanged trees.
			/// </summary>
			public Item Clone(Item parent = null)
			{
				haveChanges = false;

				var result = new Item(LoggerName, OperationName, parent)
				{
					items = Items,
					calls = Calls,
					ticks = ticks,
					threadCount = ThreadCount,
					maxThreadCount = MaxThreadCount,
					errors = Errors,
					errorsEx = errorsEx
				};

				result.SetIndex(Index);

				var parentClone = result;

				foreach (var child in children)
				{
					var childClone = child.Value.Clone(parentClone);
					parentClone.children.TryAdd(child.Key, childClone);
				}

				return parentClone;
			}
		}

		public class OperationStatisticsMessage
		{
			public OperationStatisticsMessage(string message)
			{
				Message = message;
			}

			[SuppressMessage("ReSharper", "PrivateFieldCanBeConvertedToLocalVariable")]
			private string message;

			public string Message { get => message; set => message = value; }
		}

		/// <summary>
		/// Indexed by how many times GetPretty divided the value by 1000.
		/// </summary>
		private static readonly string[] Measurement = { string.Empty, "K", "M", "G", "M", "B" };

		private bool GetHaveChanges()
		{
			foreach (var rootItem in items)
			{
				// Every node EnumerateRecurse yields counts, so a change anywhere in a tree makes
				// the whole report print.
				var children = rootItem.Value.EnumerateRecurse(a => a);

				foreach (var childItem in children)
				{
					var haveChanges = childItem.HaveChanges;

					if (haveChanges)
					{
						return true;
					}
				}
			}

			return false;
		}

		public void Report()
		{
			if (!GetHaveChanges())
			{
				return;
			}

			if (!Context.I.LogManager.LogSettings.LogStatistics || !items.Any())
			{
				return;
			}

			var stringBuilder = new StringBuilder();

			stringBuilder.AppendLine();
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("statistics ---------------------------------");
			stringBuilder.AppendLine();

			// The table is built from snapshots, so the counters do not move while the columns are
			// measured and filled.
			var clone = new Dictionary<string, Item>();

			foreach (var item in items)
			{
				clone.Add(item.Key, item.Value.Clone());
			}

			var operations = new List<Item>();

			foreach (var item in clone.OrderBy(a => a.Key))
			{
				foreach (var child in item.Value.EnumerateRecurse(a => a.OrderByDescending(b => b.Index)))
				{
					operations.Add(child);
				}
			}

			// Beyond a day a days field is added, so centiseconds replace milliseconds to
			// keep the columns aligned.
			var isBig = operations.Any(a => a.Time.TotalDays > 1);

			var fileFormat = isBig ? @"d""d""hh""h""mm""m""ss""s""ff""c""" : @"hh""h""mm""m""ss""s""fff""ms""";
			// Each width is the larger of the header text and the widest value. For the operation
			// column, each level adds 2 for the tree glyphs and nested rows add 1 more, plus 2 for
			// the marker.
			var maxLoggerNameLength = Math.Max(11, operations.Max(a => a.LoggerName.ToStringOrEmpty().Length)) + 1;
			var maxOperationLength = Math.Max(14, operations.Max(a => a.Level * 2 + a.OperationName.Length + (a.Level > 0 ? 1 : 0))) + 2;
			// Every time cell uses the same fixed format, so formatting a zero span gives the
			// column width.
			var maxTimeLength = new TimeSpan().ToString(fileFormat).Length;
			var maxCallsLength = Math.Max(5, operations.Max(a => GetPretty(a.Calls).Length));
			var maxErrorsLength = Math.Max(6, operations.Max(a => a.Errors.ToString().Length));
			var maxThreadingLength = Math.Max(7, operations.Max(a => a.ThreadCount.ToString().Length + a.MaxThreadCount.ToString().Length + 3));
			var maxAvgTime = Math.Max(5, operations.Max(a => GetPretty(a.Items).Length));

			AppendLine(
				stringBuilder,
				new Tuple<string, int, bool>("Logger", maxLoggerNameLength, false),
				new Tuple<string, int, bool>("Operation", maxOperationLength, true),
				new Tuple<string, int, bool>("Time", maxTimeLength, true),
				new Tuple<string, int, bool>("Calls", maxCallsLength, false),
				new Tuple<string, int, bool>("Errors", maxErrorsLength, false),
				new Tuple<string, int, bool>("Threading (curr + max)", maxThreadingLength, false),
				new Tuple<string, int, bool>("Avg time", maxTimeLength, false),
				new Tuple<string, int, bool>("Items", maxAvgTime, false),
				new Tuple<string, int, bool>("Items avg time", maxTimeLength, true));

			// Each width adds 2 for the spaces AppendLine puts around a cell, so the separator's
			// crossings line up with the '|' characters.
			AppendSplit(stringBuilder, maxLoggerNameLength + 2, maxOperationLength + 2, maxTimeLength + 2, maxCallsLength + 2, maxErrorsLength + 2, maxThreadingLength + 2, maxTimeLength + 2, maxAvgTime + 2, maxTimeLength + 1);

			foreach (var item in operations)
			{
				// Roots get a bullet; nested rows get the tree prefix from GetHierarchyName
				// followed by "> ".
				var t = item.Level == 0 ? "● " + item.OperationName : GetHierarchyName(item) + "> " + item.OperationName;
				// Mean time per call, e.g. 3 s over 4 calls gives 750 ms; the cell is blank when
				// there were no calls.
				var avgTime = item.Calls > 0 ? TimeSpan.FromMilliseconds(item.Time.TotalMilliseconds / item.Calls).ToString(fileFormat) : string.Empty;
				var prettyItems = item.Items > 0 ? GetPretty(item.Items) : string.Empty;
				var prettyCalls = GetPretty(item.Calls);
				// The divisor is the item count scaled like the Items column. For 2,500 items the
				// divisor is 2.5, so 5 s total shows 2 s per thousand items; below 1,000 items it
				// is the raw count.
				var avgItemsTime = item.Items > 0 ? TimeSpan.FromMilliseconds(item.Time.TotalMilliseconds / GetPretty2(item.Items)).ToString(fileFormat) : string.Empty;

				AppendLine(
					stringBuilder,
					new Tuple<string, int, bool>(item.LoggerName.ToStringOrEmpty(), maxLoggerNameLength, false),
					new Tuple<string, int, bool>(t, maxOperationLength, true),
					new Tuple<string, int, bool>(item.Time.ToString(fileFormat), maxTimeLength, true),
					new Tuple<string, int, bool>(prettyCalls, maxCallsLength, false),
					new Tuple<string, int, bool>(item.Errors.ToString(), maxErrorsLength, false),
					new Tuple<string, int, bool>($"{item.ThreadCount}/{item.MaxThreadCount}", maxThreadingLength, false),
					new Tuple<string, int, bool>(avgTime, maxTimeLength, false),
					new Tuple<string, int, bool>(prettyItems, maxAvgTime, false),
					new Tuple<string, int, bool>(avgItemsTime, maxTimeLength, true));
			}

			stringBuilder.AppendLine();
			stringBuilder.AppendLine("statistics ---------------------------------");
			stringBuilder.AppendLine();

			var text = stringBuilder.ToString();

			Operation.SharedLog.Debug(text);

			if (Operation.ReportToConsole)
			{
				Console.WriteLine(text);
			}
		}

		/// <summary>
		/// Returns the ancestor chain from the root down to the item itself, inclusive.
		/// </summary>
		[NotNull]
		private static IReadOnlyCollection<Item> GetSequence([NotNull] Item item)
		{
			var result = new List<Item>();

			do
			{
				result.Insert(0, item);
				item = item.Parent;
			}
			while (item != null);

			return result;
		}

		private static string CorrectTitle([NotNull] string title)
		{
			// Keeps only the text before the first carriage return; a title with line feeds but no
			// carriage return stays whole.
			if (title.Contains("\n"))
			{
				title = title.Split('\r').First();
			}

			title = title.Replace('\t', ' ');

			// Cuts a trailing "[VALSAFEN_" suffix; a marker at position 0 is left in place so the
			// title cannot become empty.
			var index = title.IndexOf("[VALSAFEN_", StringComparison.Ordinal);

			if (index > 0)
			{
				title = title.Substring(0, index).Trim();
			}

			return title;
		}

		/// <summary>
		/// Returns the node for this call, creating it when needed, and counts a start on it. A
		/// non-empty otherName names a sub-measure nested under the operation's own node. Otherwise
		/// the operation's name is used under its parent operation's node. With no such node, the
		/// entry becomes a root.
		/// </summary>
		public Item RegisterInStatistics([NotNull] Operation operation, [CanBeNull] string otherName)
		{
			Guard.AgainstNull(operation, nameof(operation));

			var n = CorrectTitle(otherName.IfNotNullOrEmpty(operation.GetOperationName()));
			var o = otherName.IsNullOrEmpty() ? operation.Parent : operation;

			string name = null;
			if (operation.Log is INamedLog x)
			{
				name = x.Name;
			}

			var title = name.IsNullOrEmpty() ? n : $"{name}{Constants.MemberDelimiter}{n}";

			Item parentItem;

			if (o == null || o.StatisticsItem == null)
			{
				if (!items.TryGetValue(title, out parentItem))
				{
					parentItem = new Item(name, n, null);

					items.TryAdd(title, parentItem);
				}
			}
			else
			{
				if (!o.StatisticsItem.TryGetItem(title, out parentItem))
				{
					parentItem = new Item(name, n, o.StatisticsItem);
					// A failed add means another thread inserted the same title first, so its node
					// is fetched and used.
					if (!o.StatisticsItem.TryAdd(parentItem))
					{
						o.StatisticsItem.TryGetItem(title, out parentItem); // Just ignore error and update the statistics with existing item
					}
				}
			}

			// Pairs with Item.Increment, which lowers the running-thread count again.
			parentItem.StartNew();

			return parentItem;
		}

		/// <summary>
		/// Clears counters on every node EnumerateRecurse yields from each root; the tree shape and
		/// error counts stay.
		/// </summary>
		public void Reset()
		{
			foreach (var rootItem in items.Values)
			{
				var children = rootItem.EnumerateRecurse(a => a);

				foreach (var childItem in children)
				{
					childItem.Reset();
				}
			}
		}

		/// <summary>
		/// Each cell is written as a space, the padded text and a space, with '|' between cells. A
		/// true third value left-aligns the cell and false right-aligns it. Text longer than its
		/// width is not cut.
		/// </summary>
		private static void AppendLine(StringBuilder stringBuilder, params Tuple<string, int, bool>[] values)
		{
			for (var i = 0; i < values.Length; i++)
			{
				var e = values[i];

				stringBuilder.Append(' ');
				stringBuilder.Append(e.Item3 ? e.Item1.PadRight(e.Item2) : e.Item1.PadLeft(e.Item2));

				stringBuilder.Append(' ');

				if (i < values.Length - 1)
				{
					stringBuilder.Append('|');
				}
			}

			stringBuilder.AppendLine();
		}

		private static string Create(int count)
		{
			var result = new string('─', count);

			return result;
		}

		/// <summary>
		/// Adds one 2-character piece for each ancestor between the root and the item: blank if
		/// that ancestor is a last child, otherwise a vertical bar. The item's own glyph follows;
		/// for example, a last-child leaf at level 1 gets "└ ".
		/// </summary>
		private static string GetHierarchyName(Item item)
		{
			var parents = GetSequence(item);

			// A node with children gets a continuation glyph instead of a branch corner.
			var needSkip = item.ChildrenCount > 0;

			var hierarchy = string.Empty;

			for (var i = 1; i < parents.Count - 1; i++)
			{
				hierarchy += parents.Skip(i).First().IsLastChild ? "  " : "│ ";
			}

			hierarchy += needSkip ? item.IsLastChild ? "   " : "│  " : item.IsLastChild ? "└ " : "├ ";
			return hierarchy;
		}

		/// <summary>
		/// Draws one run of line characters per column, joined by crossing characters.
		/// </summary>
		private static void AppendSplit(StringBuilder stringBuilder, params int[] values)
		{
			stringBuilder.Append(Create(values.First()));

			for (var i = 1; i < values.Length; i++)
			{
				var e = values[i];

				stringBuilder.Append('┼');
				stringBuilder.Append(Create(e));
			}

			stringBuilder.AppendLine();
		}

		/// <summary>
		/// Divides by 1000 until the value is below 1000 and appends the unit. The result shows two
		/// decimals unless the scaled value compares equal to the whole quotient. For example, 1500
		/// gives "1.50K", 2000 gives "2K" and 999 gives "999".
		/// </summary>
		private static string GetPretty(long count)
		{
			var countDbl = (double)count;
			var measurement = 0;

			while (count / 1000 > 0)
			{
				countDbl = count / 1000d;
				measurement++;
				count /= 1000;

				if (measurement >= 10)
				{
					break;
				}
			}

			var result = string.Format(CultureInfo.InvariantCulture.NumberFormat, countDbl.IsEquals(count) ? "{0}{1}" : "{0:F2}{1}", countDbl, Measurement[measurement]);

			return result;
		}

		/// <summary>
		/// Applies the same scaling as GetPretty but returns the scaled number without a unit.
		/// </summary>
		private static double GetPretty2(long count)
		{
			var countDbl = (double)count;

			while (count / 1000 > 0)
			{
				countDbl = count / 1000d;
				count /= 1000;
			}

			return countDbl;
		}
	}
}
