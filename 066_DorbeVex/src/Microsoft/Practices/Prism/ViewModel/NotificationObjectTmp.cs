/*
 * Base class for objects that raise PropertyChanged, taking the property name directly, from the
 * calling member, or from a property lambda. Subscribing and unsubscribing use a lock-free
 * compare-and-swap loop on the handler field.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using Operations.Logger;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>
    /// The handler field is NonSerialized so that serializing the object does not try to serialize
    /// its subscribers.
    /// </summary>
    [Serializable]
    public abstract class NotificationObject : Logged, INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler propertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Builds a combined delegate from a snapshot and stores it only if the field still
                // holds that snapshot; if another thread changed it in between, the loop retries
                // with the value it found. Delegates are immutable, so no lock is needed.
                var initialHandler = propertyChangedEvent;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = initialHandler;
                    var combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref propertyChangedEvent, combinedHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
            remove
            {
                var initialHandler = propertyChangedEvent;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = initialHandler;
                    var removedHandler = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref propertyChangedEvent, removedHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
        }

        protected NotificationObject()
        {
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing happens; called with no argument from a property setter,
            // CallerMemberName supplies that setter's property name.
            propertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // Throws ArgumentException unless the lambda reads an instance property; see
            // ExtractPropertyName.
            string propertyName = PropertySupportTmp.ExtractPropertyName(propertyExpression);

            OnPropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) => OnPropertyChanged(propertyExpression);
    }
}
