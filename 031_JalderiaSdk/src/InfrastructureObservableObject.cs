/*
 * Adds property-change notification to infrastructure objects, plus a shared per-type list of
 * property names marked with RaisedProperty so that one call can raise change events for all of
 * them. The static constructor registers this base type, and derived types register their own by
 * calling AddRaisedProperties. Handlers are attached and detached through compare-and-swap loops.
 * NotifyChangedProperties looks up the names for the object's exact runtime type and raises one
 * event per name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using Jalderia.Base;
namespace Jalderia.Sdk
{
    /// <summary>
    /// Base class for infrastructure objects that notify listeners of property changes.
    /// </summary>
    public abstract class InfrastructureObservableObject : InfrastructureObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by exact runtime type, so the names registered for a base type are not used by an
        /// instance of an unregistered derived type.
        /// </summary>
        private static readonly Dictionary<Type, IEnumerable<string>> RaisedPropertiesDictionary = new Dictionary<Type, IEnumerable<string>>();
        static InfrastructureObservableObject()
        {
            AddRaisedProperties(typeof(InfrastructureObservableObject));
        }

        /// <summary>
        /// Registers the properties of the given type that are marked with the <see cref="RaisedProperty"/> attribute
        /// </summary>
        /// <param name="type">The type whose marked properties are registered</param>
        protected static void AddRaisedProperties(Type type)
        {
            try
            {
                if (!RaisedPropertiesDictionary.ContainsKey(type))
                {
                    // Select is lazy, so the stored value is a query that filters the public
                    // properties again each time it is enumerated.
                    RaisedPropertiesDictionary.Add(type, type.GetProperties().Where(p => Attribute.IsDefined(p, typeof(RaisedProperty))).Select(p => p.Name));
                }
            }
            catch{}
        }

        protected InfrastructureObservableObject(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        private PropertyChangedEventHandler _propertyChanged;
        private IEnumerable<string> _raisedProperties;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler newHandler;
                // Combines against the value just read and stores the result only if the field
                // still holds that value; otherwise CompareExchange returns the newer delegate and
                // the loop retries with it, so concurrent subscriptions are not lost.
                do
                {
                    newHandler = handler;
                    var m = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, m, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    // Delegate.Remove returns the list unchanged when the handler is absent, so
                    // the swap succeeds and the loop ends.
                    var m = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, m, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Notifies of a property change
        /// </summary>
        /// <param name="propertyName">The name of the property to raise the change notification</param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary> Notifies of a change on all registered raised properties of this type </summary>
        protected void NotifyChangedProperties()
        {
            foreach (var property in RaisedProperties)
            {
                NotifyPropertyChanged(property);
            }
        }

        private IEnumerable<string> RaisedProperties
        {
            get
            {
                // Resolved once per instance, on first use, so a type registered after that access
                // stays empty for this instance.
                if (_raisedProperties == null)
                {
                    if (RaisedPropertiesDictionary.ContainsKey(this.GetType()))
                    {
                        _raisedProperties = RaisedPropertiesDictionary[this.GetType()];
                    }
                    else
                    {
                        _raisedProperties = Enumerable.Empty<string>();
                    }
                }
                return _raisedProperties;
            }
        }
    }
}
