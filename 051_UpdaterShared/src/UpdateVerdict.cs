using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Updater.Shared
{
	/// <summary>
	/// The single decision an update check produced, in a form that can leave the process that made it.
	/// </summary>
	/// <remarks>
	/// It is written as one line of console output, so that a process observing the run can read the decision back
	/// with <see cref="TryParse"/>.
	/// </remarks>
	public class UpdateVerdict
	{
		/// <summary>
		/// An anchored prefix marks a verdict line without claiming the ordinary log output.
		/// </summary>
		private const string ConsolePrefix = "Verdict:";
		/// <summary>
		/// Counted after line breaks are collapsed; longer text is cut to exactly this many
		/// characters.
		/// </summary>
		private const int MaxDetailLength = 512;
		private const char PairSeparator = ';';
		private const char ValueSeparator = '=';

		private UpdateVerdict(Kinds kind, string targetVersion, UpdateGate? gate, DateTime? availableFrom, string detail, bool notOffered = false)
		{
			// Detail is always stored shortened, so a verdict built either way or parsed from a
			// line obeys the same one-line bound.
			Kind = kind;
			TargetVersion = targetVersion;
			Gate = gate;
			AvailableFrom = availableFrom;
			Detail = Shorten(detail);
			NotOffered = notOffered;
		}

		/// <summary>What the check concluded happens next.</summary>
		public Kinds Kind { get; }

		/// <summary>The version the run works towards; <c>null</c> when nothing is being worked towards.</summary>
		public string TargetVersion { get; }

		/// <summary>Which gate decided, when the run stopped short of installing.</summary>
		public UpdateGate? Gate { get; }

		/// <summary>Set only when <see cref="Gate"/> is <see cref="UpdateGate.AvailableFrom"/>.</summary>
		public DateTime? AvailableFrom { get; }

		/// <summary>
		/// Whether the host withheld the build rather than that the build was absent.
		/// </summary>
		public bool NotOffered { get; }

		/// <summary>What the check could not tell, when it could not tell.</summary>
		public string Detail { get; }

		/// <summary>The machine already runs a build at least as new as the one on offer.</summary>
		public static UpdateVerdict UpToDate(string detail = null)
		{
			return new UpdateVerdict(Kinds.UpToDate, null, null, null, detail);
		}

		/// <summary>The run is expected to replace the installed build.</summary>
		public static UpdateVerdict Eligible(string targetVersion)
		{
			return new UpdateVerdict(Kinds.Eligible, targetVersion, null, null, null);
		}

		/// <summary>The run did not happen, and the gate that stopped it is named.</summary>
		public static UpdateVerdict Blocked(string targetVersion, UpdateGate gate, DateTime? availableFrom, string detail, bool notOffered = false)
		{
			return new UpdateVerdict(Kinds.Blocked, targetVersion, gate, availableFrom, detail, notOffered);
		}

		/// <summary>
		/// The check itself could not be made.
		/// </summary>
		public static UpdateVerdict CheckFailed(string detail)
		{
			return new UpdateVerdict(Kinds.CheckFailed, null, null, null, detail);
		}

		public static UpdateVerdict CheckFailed(UpdateGate gate, string detail)
		{
			return new UpdateVerdict(Kinds.CheckFailed, null, gate, null, detail);
		}

		/// <summary>
		/// Keeps whichever verdict explains the run best, for a caller that outlives a single check.
		///
		/// Kind alone is not enough: two <see cref="Kinds.Blocked"/> verdicts are also ranked by
		/// <see cref="NotOffered"/> and by their gate. On equal rank the first verdict is kept.
		/// </summary>
		public static UpdateVerdict Best(UpdateVerdict left, UpdateVerdict right)
		{
			if (left == null)
				return right;
			if (right == null)
				return left;

			// Strict greater-than keeps left on a tie, for example two UpToDate verdicts.
			return Rank(right) > Rank(left) ? right : left;
		}

		/// <summary>The one line a check writes, with every value escaped.</summary>
		public string ToConsoleLine()
		{
			var pairs = new List<string>
			{
				Pair("Kind", Kind.ToString())
			};
			// Empty values are left out of the line, and TryParse reads a missing pair back as
			// null or false.
			if (!string.IsNullOrEmpty(TargetVersion)) pairs.Add(Pair("TargetVersion", TargetVersion));
			if (Gate.HasValue) pairs.Add(Pair("Gate", Gate.Value.ToString()));
			if (NotOffered) pairs.Add(Pair("NotOffered", bool.TrueString));
			// Round-trip format "o" keeps the DateTimeKind, which TryParse restores with
			// RoundtripKind.
			if (AvailableFrom.HasValue) pairs.Add(Pair("AvailableFrom", AvailableFrom.Value.ToString("o", CultureInfo.InvariantCulture)));
			if (!string.IsNullOrEmpty(Detail)) pairs.Add(Pair("Detail", Detail));

			// Separators inside a value are escaped by Pair, so splitting on ';' and the first '='
			// recovers each pair.
			return ConsolePrefix + string.Join(PairSeparator.ToString(), pairs);
		}

		/// <summary>
		/// Recovers a verdict from a line of console output; <c>false</c> for any line that is not one.
		///
		/// <para>Never throws on a line it cannot read.</para>
		/// </summary>
		public static bool TryParse(string line, out UpdateVerdict verdict)
		{
			verdict = null;

			// Prefix matched ordinally at the very start, so a log line that merely mentions it
			// elsewhere is not taken.
			if (line == null || !line.StartsWith(ConsolePrefix, StringComparison.Ordinal))
				return false;

			var pairs = ReadPairs(line.Substring(ConsolePrefix.Length));

			// Kind is the only required pair; a missing or unknown kind makes the whole line a
			// non-verdict.
			if (!pairs.TryGetValue("Kind", out var rawKind) || !Enum.TryParse(rawKind, out Kinds kind))
				return false;

			UpdateGate? gate = null;
			// An unknown gate name is dropped rather than refusing the line, so the verdict still
			// arrives without its gate.
			if (pairs.TryGetValue("Gate", out var rawGate) && Enum.TryParse<UpdateGate>(rawGate, out var parsedGate))
				gate = parsedGate;

			DateTime? availableFrom = null;
			if (pairs.TryGetValue("AvailableFrom", out var rawDate) &&
				DateTime.TryParse(rawDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsedDate))
			{
				availableFrom = parsedDate;
			}

			pairs.TryGetValue("TargetVersion", out var target);
			pairs.TryGetValue("Detail", out var detail);

			// NotOffered is true only when it is present and parses to true.
			var notOffered = pairs.TryGetValue("NotOffered", out var rawNotOffered) && bool.TryParse(rawNotOffered, out var parsedNotOffered) && parsedNotOffered;

			verdict = new UpdateVerdict(kind, target, gate, availableFrom, detail, notOffered);
			return true;
		}

		public override string ToString()
		{
			var text = new StringBuilder(Kind.ToString());
			if (!string.IsNullOrEmpty(TargetVersion)) text.Append(" ").Append(TargetVersion);
			if (Gate.HasValue) text.Append(" [").Append(Gate.Value).Append("]");
			if (!string.IsNullOrEmpty(Detail)) text.Append(" ").Append(Detail);
			return text.ToString();
		}

		/// <summary>
		/// Orders verdicts by how much they explain the run.
		///
		/// A withheld <see cref="Kinds.Blocked"/> verdict ranks below every other block, and a block by
		/// <see cref="UpdateGate.AutoUpgradeDisabled"/> below the remaining ones.
		/// </summary>
		private static int Rank(UpdateVerdict verdict)
		{
			switch (verdict.Kind)
			{
				// Ranks: Eligible 6, other Blocked 5, UpToDate 4, AutoUpgradeDisabled block 3,
				// withheld block 2, CheckFailed 1.
				case Kinds.Eligible:
					return 6;
				// Checked before the gate case, so a withheld block ranks 2 even when its gate is
				// AutoUpgradeDisabled.
				case Kinds.Blocked when verdict.NotOffered:
					return 2;
				case Kinds.Blocked when verdict.Gate == UpdateGate.AutoUpgradeDisabled:
					return 3;
				case Kinds.Blocked:
					return 5;
				case Kinds.UpToDate:
					return 4;
				default:
					return 1;
			}
		}

		/// <summary>Escaped with the same primitive whose counterpart reads it, so the reader resolves each pair back to the original string.</summary>
		private static string Pair(string name, string value)
		{
			// EscapeDataString also encodes ';' and '=', so a value such as "a;b" becomes "a%3Bb"
			// and cannot split a pair.
			return name + ValueSeparator + Uri.EscapeDataString(value);
		}

		private static Dictionary<string, string> ReadPairs(string payload)
		{
			var pairs = new Dictionary<string, string>(StringComparer.Ordinal);

			foreach (var pair in payload.Split(PairSeparator))
			{
				var separator = pair.IndexOf(ValueSeparator);
				// Skips fragments with no name or no '=', such as an empty fragment left by a
				// trailing ';'.
				if (separator <= 0)
					continue;

				var name = pair.Substring(0, separator);
				var encoded = pair.Substring(separator + 1);
				try
				{
					// A repeated name keeps its last value.
					pairs[name] = Uri.UnescapeDataString(encoded);
				}
				catch (UriFormatException)
				{
					// One malformed value cannot be allowed to discard the decision it arrived with.
				}
			}

			return pairs;
		}

		/// <summary>The detail is free text with no bound of its own, and a verdict must stay on a single line.</summary>
		private static string Shorten(string detail)
		{
			// A blank detail becomes null, so no Detail pair is written.
			if (string.IsNullOrWhiteSpace(detail))
				return null;

			// Collapses line breaks so that one detail can never spill past the single line the reader keeps.
			var collapsed = string.Join(" ", detail.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim()));

			return collapsed.Length > MaxDetailLength ? collapsed.Substring(0, MaxDetailLength) : collapsed;
		}

		public enum Kinds
		{
			UpToDate,
			Eligible,
			Blocked,
			CheckFailed,
			/// <summary>No check ran for the account, so there is nothing to report.</summary>
			NoRun
		}
	}
}
