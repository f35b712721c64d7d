/*
 * Routes per-file failures through two optional events and then to the event bus. OnFailed raises
 * FileError first. If no subscriber set ErrorHandled, the same args go to UnhandledFileError. When
 * that event has no subscribers, a FileFailed bus event is raised for a placeholder unit built
 * from the path, with size 0 and a default timestamp.
 */
using System;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
    public class FileErrorHandler : IFileErrorHandler
    {
        public event EventHandler<FileErrorArgs> FileError;
        public event EventHandler<FileErrorArgs> UnhandledFileError;

        private readonly IEventBus eventBus;

        public FileErrorHandler(IEventBus eventBus)
        {
            if (eventBus == null)
                throw new ArgumentNullException(nameof(eventBus));

            this.eventBus = eventBus;
        }

        public void OnFailed(string path, Exception e)
        {
            var args = new FileErrorArgs { Exception = e, Path = path };
            OnEvent(FileError, args);

            // ErrorHandled is set by FileError subscribers, such as
            // FingerprintResolver.FileErrorHandlerOnFileError; setting it to true stops all
            // further reporting.
            if (!args.ErrorHandled)
            {
                if (UnhandledFileError != null)
                    OnEvent(UnhandledFileError, args);
                else
                {
                    var fileArgs = FileArgs.FromUnit(new UnexistedFile(path, 0, default(DateTime)), e.Message);
                    this.eventBus.Event<FileFailed>().Raise(fileArgs);
                }
            }
        }

        /// <summary>
        /// Virtual so a derived handler can intercept both events; an event with no subscribers is
        /// skipped.
        /// </summary>
        protected virtual void OnEvent(EventHandler<FileErrorArgs> handler, FileErrorArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
