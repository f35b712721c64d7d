/*
 * Gives policy subclasses a file-event source of their own and a protected helper that checks
 * progress arguments, wraps them in a per-file progress item and raises that item through the
 * source.
 */
using System.Security.AccessControl;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext;
using System;

namespace VALSAFEN.Client.Core.Policies
{
    public abstract class PolicyBase
    {
        /// <summary>
        /// Each policy instance owns its own event source. Callers see it only through IFileEvents,
        /// while raising events stays with this class.
        /// </summary>
        private readonly FileEvents _fileEvents = new FileEvents();
        public IFileEvents FileEvents => _fileEvents;

        private IProgressItem CreateIProgressItem(string operationName, string sourcePath, string compareID, long count, long totalCount, bool completed, bool cancelled)
        {
            Guard.AgainstNullOrEmpty(operationName, nameof(operationName));
            Guard.AgainstNullOrEmpty(sourcePath, nameof(sourcePath));
            Guard.AgainstNullOrEmpty(compareID, nameof(compareID));
            Guard.AgainstLessZerro(count, nameof(count));
            Guard.AgainstLessZerro(totalCount, nameof(totalCount));

            // The item is keyed by compareID and carries count out of totalCount, e.g. 3 and 10
            // for the third of ten files. The completed and cancelled flags are copied as given.
            var info = new ProgressItemByIdentifier(compareID, sourcePath, operationName, new Percentage(count, totalCount))
            {
                ProgressUnit = ProgressUnit.File,
                IsCompleted = completed,
                IsCancelled = cancelled
            };
            return info;
        }


        /// <summary>
        /// The same checks run here and again when the item is built, so a rejected argument stops
        /// the call before anything reaches subscribers.
        /// </summary>
        protected void OnProgess(string operationName, string sourcePath, string compareID, long count, long totalCount, bool completed, bool cancelled)
        {
            Guard.AgainstNullOrEmpty(operationName, nameof(operationName));
            Guard.AgainstNullOrEmpty(sourcePath, nameof(sourcePath));
            Guard.AgainstNullOrEmpty(compareID, nameof(compareID));
            Guard.AgainstLessZerro(count, nameof(count));
            Guard.AgainstLessZerro(totalCount, nameof(totalCount));

            _fileEvents.OnProgress(CreateIProgressItem(operationName, sourcePath, compareID, count, totalCount, completed, cancelled));
        }
    }
}
