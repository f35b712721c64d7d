/*
 * Holds switches that turn on optional log output for individual features. Every flag is a plain
 * bool that starts false, since the constructor sets nothing. Most flags are backed by private
 * fields hidden from the debugger view, and two are auto-properties.
 */
using System;
using System.Diagnostics;

namespace Operations.Logger
{
  public class LogSettings
  {
    /// <summary>
    /// Fields are marked DebuggerBrowsable Never so the debugger shows only the properties, not
    /// each value twice.
    /// </summary>
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private bool mLogStatistics;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private bool mLogProtectBatchByHash;
    
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogUploadingToTargetCloudFile;
    
    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogFingerprintCalculator;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogInitWebBinding;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogDetectRansomware;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogCloudPackageTransfering;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogThreadCulture;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogCloudPackageFinalCRC;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogEveryLiveProtectFileSystemEvent;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogEveryLiveProtectIterationEvenIfNoChangesDetected;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogFileSet;

    [DebuggerBrowsable (DebuggerBrowsableState.Never)]
    private Boolean mLogLiveProtectIgnoredEvents;

    /// <summary>
    /// Leaves every flag at its default of false; callers turn on the ones they need.
    /// </summary>
    public LogSettings ()
    {
    }

    /// <summary>
    /// Public setters store the value as given, with no checks or locking.
    /// </summary>
    public Boolean LogStatistics
    {
      get{ return mLogStatistics; }
      set{ mLogStatistics = value; }
    }

    /// <summary>
    /// The setter is private, so only code inside LogSettings can change this flag; the same holds
    /// for the next three properties.
    /// </summary>
    public Boolean LogProtectBatchByHash
    {
      get{ return mLogProtectBatchByHash; }
      private set{ mLogProtectBatchByHash = value; }
    }

    public Boolean LogUploadingToTargetCloudFile
    {
      get{ return mLogUploadingToTargetCloudFile; }
      private set{ mLogUploadingToTargetCloudFile = value; }
    }

    public Boolean LogFingerprintCalculator
    {
      get{ return mLogFingerprintCalculator; }
      private set{ mLogFingerprintCalculator = value; }
    }

    public Boolean LogInitWebBinding
    {
      get{ return mLogInitWebBinding; }
      private set{ mLogInitWebBinding = value; }
    }

    public bool LogDetectRansomware
    {
      get { return mLogDetectRansomware; }
      set { mLogDetectRansomware = value; }
    }

    /// <summary>
    /// Auto-property with a compiler-made backing field; it behaves like the field-backed flags and
    /// also defaults to false.
    /// </summary>
    public bool LogDirectUploadType { get; set; }

    public bool LogExchangeTempFileExists { get; set; }

    public bool LogCloudPackageTransfering
    {
      get { return mLogCloudPackageTransfering; }
      set { mLogCloudPackageTransfering = value; }
    }

    public bool LogThreadCulture
    {
      get { return mLogThreadCulture; }
      set { mLogThreadCulture = value; }
    }

    public bool LogCloudPackageFinalCRC
    {
      get { return mLogCloudPackageFinalCRC; }
      set { mLogCloudPackageFinalCRC = value; }
    }

    public bool LogEveryLiveProtectFileSystemEvent
    {
      get { return mLogEveryLiveProtectFileSystemEvent; }
      set { mLogEveryLiveProtectFileSystemEvent = value; }
    }

    public bool LogEveryLiveProtectIterationEvenIfNoChangesDetected
    {
      get { return mLogEveryLiveProtectIterationEvenIfNoChangesDetected; }
      set { mLogEveryLiveProtectIterationEvenIfNoChangesDetected = value; }
    }

    public bool LogFileSet
    {
      get { return mLogFileSet; }
      set { mLogFileSet = value; }
    }

    public bool LogLiveProtectIgnoredEvents
    {
      get { return mLogLiveProtectIgnoredEvents; }
      set { mLogLiveProtectIgnoredEvents = value; }
    }
  }
}
