/*
 * Callbacks a recovery processor implements. It reports operations, warnings, errors, file start,
 * progress, success and failure, most of them tagged with a system and a file name, and it exposes
 * stop and pause state along with its session.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using System;

    public interface IRecoveryProcessor
    {
        bool IsStop();
        bool IsPaused { get; }
        IRecoverySession RecoverySession { get; }

        void OnOperation( string operation, string system, string fileName );

        void OnError( string errorMessage, string system, string fileName );

        void OnFileStarted( string system, string file, long size );

        void OnFileSuccess( string finalFilePath, long size, DateTime modifyDate, bool skipped );

        /// <summary>
        /// Progress comes with its total so a fraction can be derived; for example 256 of 1024
        /// gives 25%.
        /// </summary>
        void OnFileProgress( long progress, long total, string system, string fileName );

        void OnFileError( Exception exception, string system, string fileName, long size );

        void OnWarning( string warningMessage, string system, string fileName );
    }
}
