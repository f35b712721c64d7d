using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Updater.Shared {
  /// <summary>
  /// Records how a standalone Updater run ended, so the Client that initiated it can report it afterwards without the
  /// outcome depending on that process's own exit code. Written as XML.
  ///
  /// The Client claims each file it reads, and deletes it afterwards, so the file does not linger.
  /// </summary>
  public class UpdateOutcome : IDisposable {
    #region Constants

    /// <summary>
    /// Together with the outcomes folder, this forms the path under the chosen root, e.g. the temp
    /// directory plus Updater\Outcomes.
    /// </summary>
    private const string UpdaterFolderName = "Updater";
    private const string OutcomesFolderName = "Outcomes";

    /// <summary>
    /// A search pattern, not just an extension: ClaimPending lists only ".xml" files, so a write
    /// still under its extensionless GUID name is never picked up.
    /// </summary>
    private const string OutcomeFileExtension = "*.xml";

    #endregion

    #region Properties

    public string ProductName { get; set; }
    public string AccountName { get; set; }
    public string TargetVersion { get; set; }

    public bool Succeeded { get; set; }
    public bool HasExitCode { get; set; }
    public int ExitCode { get; set; }

    /// <summary>
    /// A short sentence describing the outcome, as the Client should report it.
    /// </summary>
    public string Summary { get; set; }

    public DateTime CompletedUtc { get; set; }

    /// <summary>
    /// Not written to the file: it is set from where the file was written or read, so a stale path
    /// is never carried across.
    /// </summary>
    [XmlIgnore]
    public string FilePath { get; set; }

    #endregion

    /// <summary>
    /// Holds the file open after it has been read, allowing others only to delete it. Released once the outcome is
    /// deleted or disposed.
    /// </summary>
    private FileStream _claim;

    /// <summary>
    /// The outcomes folder under the given root.
    /// </summary>
    public static string FolderIn(string root) {
      return Path.Combine(root, UpdaterFolderName, OutcomesFolderName);
    }

    /// <summary>
    /// The folder both sides share under the temporary directory.
    /// </summary>
    public static string LegacyFolder => FolderIn(Path.GetTempPath());

    #region Methods

    /// <summary>
    /// Whether an outcome is worth writing for a check that produced <paramref name="verdict"/> -- only an eligible
    /// check starts an update run, so there is nothing to report for any other.
    /// </summary>
    public static bool IsWorthRecording(UpdateVerdict verdict) {
      return verdict != null && verdict.Kind == UpdateVerdict.Kinds.Eligible;
    }

    /// <summary>
    /// Writes the outcome under <paramref name="folder"/>, or -- when <paramref name="folder"/> is empty -- the legacy
    /// folder. Written under a name no one else is using, and then moved into place, so a reader never sees a
    /// half-written file.
    ///
    /// Falls back to the legacy folder when writing to the given folder fails.
    /// </summary>
    public void Write(string folder) {
      // A null or empty folder means the shared temporary folder, which is also the fallback
      // below.
      string primary = string.IsNullOrEmpty(folder) ? LegacyFolder : folder;
      try {
        WriteTo(primary);
      } catch (Exception) when (!string.Equals(primary, LegacyFolder, StringComparison.OrdinalIgnoreCase)) {
        WriteTo(LegacyFolder);
      }
    }

    /// <summary>
    /// Claims every outcome file waiting in any of the given folders, draining each one as it is read.
    /// </summary>
    public static IReadOnlyCollection<UpdateOutcome> ClaimPending(IReadOnlyCollection<string> folders) {
      List<UpdateOutcome> result = new List<UpdateOutcome>();
      if (folders == null) return result;

      // Each folder is listed on its own, so a failure listing one does not lose the outcomes of the others.
      foreach (string folder in folders) {
        // A missing folder means nothing is pending there; it is skipped without being created.
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) continue;

        foreach (string filePath in TryList(folder)) ClaimOne(filePath, result);
      }

      return result;
    }

    /// <summary>
    /// Deletes the underlying file and stops holding it, so nothing later reads the same outcome again.
    /// </summary>
    public void Delete() {
      // The file is deleted while the claim is still held; this works because the claim shares
      // Delete access.
      TryDelete(FilePath);
      Release();
    }

    public void Dispose() {
      Release();
    }

    private void WriteTo(string outcomesFolder) {
      Directory.CreateDirectory(outcomesFolder);

      // Format "N" gives 32 hex digits with no dashes or braces, so the name is unique in the
      // folder and needs no escaping.
      string fileName = Guid.NewGuid().ToString("N");
      string temporary = Path.Combine(outcomesFolder, fileName);
      string permanent = Path.Combine(outcomesFolder, fileName + ".xml");

      using (FileStream stream = File.Create(temporary)) {
        XmlSerializer serializer = new XmlSerializer(typeof (UpdateOutcome));
        serializer.Serialize(stream, this);
      }

      // The move happens only after the stream is closed, so the ".xml" name appears only once it
      // has complete content.
      File.Move(temporary, permanent);
      FilePath = permanent;
    }

    private static void ClaimOne(string filePath, ICollection<UpdateOutcome> result) {
      // Refuse to read a file that could not be claimed -- so one in use elsewhere is left to be picked up later.
      FileStream claim = TryClaim(filePath);
      if (claim == null) return;

      // On success the claim passes to the outcome, which must be disposed or deleted to release
      // it.
      UpdateOutcome outcome = TryRead(claim, filePath);
      if (outcome != null) {
        result.Add(outcome);
        return;
      }

      // Unreadable: remove it rather than re-read it forever -- release the claim first, as the file cannot be
      // deleted out from under a handle still holding it.
      claim.Dispose();
      TryDelete(filePath);
    }

    private static IEnumerable<string> TryList(string folder) {
      try {
        // Any failure, such as access denied, counts as an empty folder, so other folders are
        // still drained.
        return Directory.GetFiles(folder, OutcomeFileExtension);
      } catch (Exception) {
        return Array.Empty<string>();
      }
    }

    private static FileStream TryClaim(string filePath) {
      try {
        // Sharing only Delete stops any other reader or writer from opening the file while it is
        // claimed, yet lets Delete remove it.
        return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Delete);
      } catch (Exception) {
        return null;
      }
    }

    private static UpdateOutcome TryRead(FileStream claim, string filePath) {
      try {
        XmlSerializer serializer = new XmlSerializer(typeof (UpdateOutcome));
        // DTDs and external resolution are refused, so reading a file from a shared folder never
        // fetches other content.
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        UpdateOutcome outcome;
        using (XmlReader reader = XmlReader.Create(claim, settings)) {
          outcome = (UpdateOutcome)serializer.Deserialize(reader);
        }
        // This is set after deserializing, because FilePath is XmlIgnore and would otherwise stay
        // null.
        outcome.FilePath = filePath;
        outcome._claim = claim;
        return outcome;
      } catch (Exception) {
        return null;
      }
    }

    private static void TryDelete(string filePath) {
      try {
        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath)) File.Delete(filePath);
      } catch (Exception) {
        // Best-effort: the file is small and looked for again, so a failure here is not worth reporting.
      }
    }

    private void Release() {
      // Safe to call more than once: the claim is cleared, so a later Dispose after Delete does
      // nothing.
      _claim?.Dispose();
      _claim = null;
    }

    #endregion
  }
}
