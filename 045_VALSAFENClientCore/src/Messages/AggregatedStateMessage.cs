/*
 * Collects the latest progress of several operations whose messages share one exact runtime type
 * and shows them as a single progress message. AddProgress stores each incoming message under its
 * Id, replacing any earlier message with that Id, and then calls Calculate, which sums the stored
 * current and total counts into this message's own counts. GetMessage builds display text from
 * those sums and the template given at construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Operations;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Messages
{
    public class AggregatedStateMessage : ProgressMessage
    {
        private readonly string messageTemplate;
        private readonly Type messageType;
        /// <summary>
        /// Keyed by StateMessageBase.Id, so repeated reports from one operation replace each other
        /// instead of being counted twice.
        /// </summary>
        private readonly ConcurrentDictionary<long, StateMessageBase> progresses = new ConcurrentDictionary<long, StateMessageBase>();

        public AggregatedStateMessage(Type messageType, string messageTemplate)
            : base(string.Empty)
        {
            this.messageType = messageType;
            this.messageTemplate = messageTemplate;
        }

        /// <summary>
        /// Type of message, that is holded inside
        /// </summary>
        public Type MessageType
        {
            get { return messageType; }
        }

        /// <summary>
        /// Holded message progresses
        /// </summary>
        public IEnumerable<StateMessageBase> Progresses
        {
            get { return progresses.Values; }
        }

        public void AddProgress(StateMessageBase stateMessage)
        {
            if (stateMessage == null)
            {
                throw new ArgumentNullException("stateMessage");
            }
            // The check needs an exact type match, so a subclass of messageType is rejected too.
            if (stateMessage.GetType() != messageType)
            {
                throw new ArgumentException("stateMessage", new Exception("Wrong argument type"));
            }

            progresses.AddOrUpdate(stateMessage.Id, stateMessage, (key, existedStateMessage) => stateMessage);
            Calculate();
        }

        public virtual void Calculate()
        {
            // Sums over every stored message: with 3 of 10 and 5 of 20 stored, CurrentCount
            // becomes 8 and TotalCount 30.
            long currentCount = 0;
            long totalCount = 0;
            foreach (StateMessageBase progress in Progresses)
            {
                currentCount += progress.CurrentCount;
                totalCount += progress.TotalCount;
            }
            CurrentCount = currentCount;
            TotalCount = totalCount;
        }

        public virtual string GetMessage()
        {
            if (IsIndeterminate)
            {
                return CurrentCount > 0 ? "{0} {1}".F(messageTemplate, CurrentCount) : messageTemplate;
            }
            return messageTemplate + " {0} of {1}".F(CurrentCount, TotalCount);
        }

        /// <summary>
        /// Only drops the entry; CurrentCount and TotalCount keep their values until Calculate runs
        /// again.
        /// </summary>
        public void RemoveProgress(StateMessageBase message)
        {
            progresses.TryRemove(message.Id, out message);
        }
    }
}
