/*
 * Extension methods that send any object as a message through the Caliburn.Micro event aggregator
 * held by the log manager, either on the UI thread or on the calling thread. A third method
 * forwards property-change notifications to PropertyChangedBase.
 */
using System;
using System.Linq.Expressions;
using Caliburn.Micro;

namespace Operations
{
    public static class CaliburnExt
    {
        public static void PublishOnUiThread(this object message)
        {
            Context.I.LogManager.EventAggregator.PublishOnUIThread(message);
        }

        public static void PublishOnCurrentThread(this object message)
        {
            Context.I.LogManager.EventAggregator.PublishOnCurrentThread(message);
        }

        /// <summary>
        /// The Caliburn.Micro 3 form of NotifyOfPropertyChange that models call.
        /// </summary>
        public static void OnPropertyChanged<TProperty>(this PropertyChangedBase model, Expression<Func<TProperty>> property)
        {
            model.NotifyOfPropertyChange(property);
        }
    }
}
