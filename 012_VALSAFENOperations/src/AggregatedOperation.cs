/*
 * Folds many child operations of one exact type into a single progress whose counts are the sums
 * of its children's counts. Children are keyed by Id in a concurrent dictionary. Adding a child
 * replaces any earlier child with the same Id and recomputes the totals. GetMessage then turns the
 * summed counts into text built on the template.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Operations
{
    public class AggregatedOperation : ProgressMessage
    {
        /// <summary>
        /// Holds one child per Id, so re-reporting an operation updates its entry instead of
        /// counting it twice.
        /// </summary>
        readonly ConcurrentDictionary<long, OperationBase> progresses = new ConcurrentDictionary<long, OperationBase>();
        readonly string messageTemplate;
        readonly Type messageType;

        public AggregatedOperation(Type messageType, string messageTemplate) : base(string.Empty)
        {
            this.messageType = messageType;
            this.messageTemplate = messageTemplate;
        }

        public Type MessageType => messageType;
        public IEnumerable<OperationBase> Progresses => progresses.Values;

        public void AddProgress(OperationBase stateMessage)
        {
            if (stateMessage == null)
                throw new ArgumentNullException(nameof(stateMessage));

            // Needs an exact type match, so a subclass of messageType is rejected too.
            if (stateMessage.GetType() != messageType)
                throw new ArgumentException(nameof(stateMessage), new Exception("Wrong argument type"));

            progresses.AddOrUpdate(stateMessage.Id, stateMessage, (key, existedStateMessage) => stateMessage);
            Calculate();
        }

        public virtual void Calculate()
        {
            // Sums over every stored child, e.g. children at 3 of 10 and 5 of 20 give 8 of 30.
            long current = 0, total = 0;
            foreach (var progres in Progresses)
            {
                current += progres.CurrentCount;
                total += progres.TotalCount;
            }
            CurrentCount = current;
            TotalCount = total;
        }

        public virtual string GetMessage()
        {
            // With template "Copying" and counts 8 and 30 this gives "Copying 8 of 30". In the
            // indeterminate case it gives "Copying 8", or just "Copying" while the count is still
            // 0.
            return IsIndeterminate
                       ? (CurrentCount > 0
                              ? "{0} {1}".F(messageTemplate, CurrentCount)
                              : messageTemplate)
            : messageTemplate + " {0} of {1}".F(CurrentCount, TotalCount);
        }

        public void RemoveProgress(OperationBase message)
        {
            progresses.TryRemove(message.Id, out message);
        }
    }
}
