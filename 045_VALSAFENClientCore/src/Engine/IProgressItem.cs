/*
 * Describes one progress report: source path and operation, progress as a Percentage counted in
 * bytes or in files as ProgressUnit says, and whether the work failed, was cancelled or completed.
 */
using System;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    public interface IProgressItem
    {
        ProgressItemOperation Operation { get; }
        string OperationName { get; }

        string SourcePath { get; }

        Percentage Progress { get; }
        ProgressUnit ProgressUnit { get; }
        Exception Exception { get; }
        bool IsCancelled { get; }

        bool IsCompleted { get; }
    }

    public enum ProgressUnit
    {
        Size,
        File
    }

    public enum ProgressItemOperation
    {
        Regular,
        UploadingLargeFile
    }
}
