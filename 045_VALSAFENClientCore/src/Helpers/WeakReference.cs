/*
 * Typed wrapper over System.WeakReference whose Target casts to T and so returns null once the
 * object has been collected. Setting Target accepts only a T.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Helpers
{
    [Serializable]
    public class WeakReference<T> : WeakReference where T :class
    {
        protected WeakReference(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public WeakReference(T target) : base(target)
        {
        }

        public WeakReference(T target, bool trackResurrection) : base(target, trackResurrection)
        {
        }

        /// <summary>
        /// Declared with new, this property only hides the base one: code holding the object as a
        /// plain WeakReference still sees an object Target.
        /// </summary>
        public new T Target
        {
            get
            {
                return (T)base.Target;
            }
            set
            {
                base.Target = value;
            }
        }
    }
}
