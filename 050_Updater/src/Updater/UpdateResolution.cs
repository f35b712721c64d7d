using System;
using Updater.ChannelDescription;
using Updater.Shared;

namespace Updater {
  /// <summary>
  /// The gate that blocked a version, with a detail and, where known, the time from which the version is available.
  /// </summary>
  public class GateBlock {
    #region Constructors

    /// <summary>
    /// Detail is kept raw here; it is shortened only when it becomes an UpdateVerdict.
    /// </summary>
    public GateBlock(UpdateGate gate, string detail, DateTime? availableFrom = null, bool notOffered = false) {
      Gate = gate;
      Detail = detail;
      AvailableFrom = availableFrom;
      NotOffered = notOffered;
    }

    #endregion

    #region Properties

    public UpdateGate Gate { get; }
    public string Detail { get; }
    public DateTime? AvailableFrom { get; }
    public bool NotOffered { get; }

    #endregion
  }

  /// <summary>
  /// The outcome of an eligibility check: the version to install, or -- when there is none -- the reason why,
  /// as the gate that blocked it.
  /// </summary>
  public class UpdateResolution {
    #region Constructors

    private UpdateResolution(VersionDescription selectedVersion, UpdateVerdict verdict) {
      SelectedVersion = selectedVersion;
      Verdict = verdict;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The version to install. Null where the verdict is blocked or up to date.
    /// </summary>
    public VersionDescription SelectedVersion { get; }

    public UpdateVerdict Verdict { get; }

    #endregion

    #region Methods

    public static UpdateResolution Eligible(
      VersionDescription versionDescription) {
      // versionDescription must not be null, as its ProductVersion is read at once.
      return new UpdateResolution(
        versionDescription,
        UpdateVerdict.Eligible(versionDescription.ProductVersion));
    }

    /// <summary>
    /// Names the gate that blocked the version, which is the one thing a support case needs afterwards.
    /// </summary>
    public static UpdateResolution Blocked(
      VersionDescription versionDescription,
      GateBlock block) {
      // SelectedVersion is null for a block, but the blocked version's ProductVersion is still
      // recorded in the verdict.
      return new UpdateResolution(
        null,
        UpdateVerdict.Blocked(
          versionDescription.ProductVersion,
          block.Gate,
          block.AvailableFrom,
          block.Detail,
          block.NotOffered));
    }

    public static UpdateResolution UpToDate() {
      return new UpdateResolution(null, UpdateVerdict.UpToDate());
    }

    #endregion
  }
}
