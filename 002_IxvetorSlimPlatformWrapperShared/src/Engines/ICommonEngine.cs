using System;
using System.Threading;
using System.Threading.Tasks;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Engines
{
    /// <summary>
    /// Contravariant in TSettings, so an engine that accepts any JalleroCommandCommon can be used
    /// where one for a derived command type is expected.
    /// </summary>
    public interface ICommonEngine<in TSettings> where TSettings: JalleroCommandCommon
    {
        void ApplySettings(TSettings settings);
    }

    public interface ICommonEngine: IDisposable
    {
        #region Properties

        int Handle { get; }

        #endregion Properties

        #region Events

        event EventHandler<CommonEventArgs> Started;
        event EventHandler<ProgressEventArgs> Progress;
        event EventHandler<MessageEventArgs> Message;
        event EventHandler<ErrorEventArgs> Error;
        event EventHandler<CompleteEventArgs> Complete;

        #endregion Events

        #region Methods

        /// <summary>
        /// The outcome comes back as the ResultStatus, and the token cancels the run.
        /// </summary>
        Task<ResultStatus> ExecuteAsync(CancellationToken cancel);
        void UnsubscribeEvents();
        void Stop();
        void SetLogName(string logFilePath);
        string DumpSettings();

        #endregion Methods
    }
}
