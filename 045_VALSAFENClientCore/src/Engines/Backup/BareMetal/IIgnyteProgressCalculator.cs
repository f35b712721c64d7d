/*
 * Takes output lines one at a time and exposes progress as doubles, the current disk and
 * operation, and the included disks and volumes. A ProgressChanged event is available for
 * listeners.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    public interface IIgnyteProgressCalculator
    {
        event EventHandler ProgressChanged;
        double OverallProgress { get; }
        double CurrentDiskProgress { get; }
        string CurrentOperation { get; }
        string CurrentDisk { get; }
        IReadOnlyCollection<string> IncludedDisks { get; }
        IReadOnlyCollection<string> IncludedVolumes { get; }

        void ParseOutputLine(string line);
    }
}
