using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Updater.Shared {
  /// <summary>
  /// Contains the outcome of a read-only update check -- nothing is downloaded or installed by one.
  /// </summary>
  /// <remarks>
  ///    <para>
  ///      A line from <see cref="ToConsoleLine"/> is held to the form <c>Verdict:</c> followed by <c>key=value</c>
  ///      pairs separated by semicolons, with values escaped so they never collide with the separators.
  ///    </para>
  /// </remarks>
  public class UpdateVerdict {
    #region Constants

    private const string ConsolePrefix = "Verdict:";
    /// <summary>
    /// Details are cut to this many characters after line breaks are flattened, which keeps a
    /// verdict to one console line.
    /// </summary>
    private const int MaxDetailLength = 512;
    private const char PairSeparator = ';';
    private const char ValueSeparator = '=';

    #endregion

    #region Enums

    public enum Kinds {
      UpToDate,
      Eligible,
      Blocked,
      CheckFailed
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Every constructor path runs the detail through Shorten, so Detail is null or a single
    /// trimmed line of at most 512 characters.
    /// </summary>
    private UpdateVerdict(Kinds kind, string targetVersion, UpdateGate? gate, DateTime? availableFrom, string detail, bool notOffered = false) {
      Kind = kind;
      TargetVersion = targetVersion;
      Gate = gate;
      AvailableFrom = availableFrom;
      Detail = Shorten(detail);
      NotOffered = notOffered;
    }

    #endregion

    #region Properties

    public Kinds Kind { get; }
    public string TargetVersion { get; }
    public UpdateGate? Gate { get; }
    public DateTime? AvailableFrom { get; }
    public bool NotOffered { get; }
    public string Detail { get; }

    #endregion

    #region Methods

    public static UpdateVerdict UpToDate(string detail = null)
    => new UpdateVerdict(Kinds.UpToDate, null, null, null, detail, false);

    public static UpdateVerdict Eligible(string targetVersion)
    => new UpdateVerdict(Kinds.Eligible, targetVersion, null, null, null, false);

    public static UpdateVerdict Blocked(string targetVersion, UpdateGate gate, DateTime? availableFrom, string detail, bool notOffered = false)
    => new UpdateVerdict(Kinds.Blocked, targetVersion, gate, availableFrom, detail, notOffered);

    public static UpdateVerdict CheckFailed(string detail)
    => new UpdateVerdict(Kinds.CheckFailed, null, null, null, detail, false);

    /// <summary>
    /// A check that could not reach a decision, but could name the gate it was trying to apply when it could not.
    /// </summary>
    public static UpdateVerdict CheckFailed(UpdateGate gate, string detail)
    => new UpdateVerdict(Kinds.CheckFailed, null, gate, null, detail, false);

    /// <summary>
    /// Chooses the higher-ranked of two verdicts; where one is missing, the other is returned.
    /// </summary>
    public static UpdateVerdict Best(UpdateVerdict left, UpdateVerdict right) {
      if (left == null) return right;
      if (right == null) return left;

      // Strictly greater, so a tie keeps the first.
      return Rank(right) > Rank(left) ? right : left;
    }

    // Eligible over blocked, over up to date, over a disabled auto-upgrade, over a version not offered, over a
    // failed check.
    private static int Rank(UpdateVerdict verdict) {
      switch (verdict.Kind) {
        case Kinds.Eligible:
          return 6;
        // These guarded cases must come before the plain Blocked case: a switch takes the first
        // match, so a not-offered block ranks 2, not 5.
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

    /// <summary>
    /// Builds the single console line for the verdict. Values are escaped, so they cannot collide with the separators.
    /// </summary>
    public string ToConsoleLine() {
      List<string> pairs = new List<string> { Pair("Kind", Kind.ToString()) };

      if (!string.IsNullOrEmpty(TargetVersion)) pairs.Add(Pair("TargetVersion", TargetVersion));
      if (Gate.HasValue) pairs.Add(Pair("Gate", Gate.Value.ToString()));
      if (NotOffered) pairs.Add(Pair("NotOffered", bool.TrueString));
      // The "o" format round-trips with the RoundtripKind parse in TryParse, keeping the
      // DateTimeKind.
      if (AvailableFrom.HasValue) pairs.Add(Pair("AvailableFrom", AvailableFrom.Value.ToString("o", CultureInfo.InvariantCulture)));
      if (!string.IsNullOrEmpty(Detail)) pairs.Add(Pair("Detail", Detail));

      // The pair order is fixed but not needed, since parsing works by key.
      return ConsolePrefix + string.Join(PairSeparator.ToString(), pairs);
    }

    /// <summary>
    /// Recovers a verdict from an Updater's console output, reporting whether the line was one of its verdicts at all.
    /// </summary>
    public static bool TryParse(string line, out UpdateVerdict verdict) {
      verdict = null;

      // The prefix is checked ordinally and case-sensitively, so other console output is rejected
      // without parsing.
      if (line == null || !line.StartsWith(ConsolePrefix, StringComparison.Ordinal)) return false;

      Dictionary<string, string> pairs = ReadPairs(line.Substring(ConsolePrefix.Length));

      // Only Kind is required; an unrecognised Gate, date or flag is dropped rather than failing
      // the whole line.
      if (!pairs.TryGetValue("Kind", out string kindText) || !Enum.TryParse(kindText, out Kinds kind)) return false;

      UpdateGate? gate = null;
      if (pairs.TryGetValue("Gate", out string gateText) && Enum.TryParse(gateText, out UpdateGate parsedGate)) gate = parsedGate;

      DateTime? availableFrom = null;
      if (pairs.TryGetValue("AvailableFrom", out string availableFromText)
       && DateTime.TryParse(availableFromText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime parsedAvailableFrom))
        availableFrom = parsedAvailableFrom;

      pairs.TryGetValue("TargetVersion", out string targetVersion);
      pairs.TryGetValue("Detail", out string detail);
      bool notOffered = pairs.TryGetValue("NotOffered", out string notOfferedText)
                     && bool.TryParse(notOfferedText, out bool parsedNotOffered)
                     && parsedNotOffered;

      // This goes through the private constructor, so a parsed Detail is shortened again just like
      // a built one.
      verdict = new UpdateVerdict(kind, targetVersion, gate, availableFrom, detail, notOffered);
      return true;
    }

    public override string ToString() {
      StringBuilder text = new StringBuilder(Kind.ToString());
      if (!string.IsNullOrEmpty(TargetVersion)) text.Append(" ").Append(TargetVersion);
      if (Gate.HasValue) text.Append(" [").Append(Gate).Append("]");
      if (!string.IsNullOrEmpty(Detail)) text.Append(" ").Append(Detail);
      return text.ToString();
    }

    /// <summary>
    /// EscapeDataString encodes ';' and '=', so a value such as "a;b=c" becomes "a%3Bb%3Dc" and
    /// cannot split a pair.
    /// </summary>
    private static string Pair(string name, string value) => $"{name}{ValueSeparator}{Uri.EscapeDataString(value)}";

    private static Dictionary<string, string> ReadPairs(string payload) {
      Dictionary<string, string> pairs = new Dictionary<string, string>(StringComparer.Ordinal);

      foreach (string part in payload.Split(PairSeparator)) {
        int separator = part.IndexOf(ValueSeparator);
        // Parts with no name (separator at 0) or no '=' are ignored; a repeated key keeps its last
        // value.
        if (separator <= 0) continue;

        string name = part.Substring(0, separator);
        string value = part.Substring(separator + 1);

        try {
          pairs[name] = Uri.UnescapeDataString(value);
        } catch (UriFormatException) {
          // Tolerated: one malformed value must not lose the rest of the line.
        }
      }

      return pairs;
    }

    private static string Shorten(string detail) {
      if (string.IsNullOrWhiteSpace(detail)) return null;

      string flattened = string.Join(" ", detail.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                                                .Select(line => line.Trim()));

      // The cut is by UTF-16 code units, so it can split a surrogate pair at the boundary.
      return flattened.Length <= MaxDetailLength ? flattened : flattened.Substring(0, MaxDetailLength);
    }

    #endregion
  }
}
