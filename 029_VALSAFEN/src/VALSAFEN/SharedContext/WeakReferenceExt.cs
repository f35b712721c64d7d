/*
 * Extension that returns the weak reference's target, or null when the reference itself is null or
 * its target was collected.
 */
using System;

namespace VALSAFEN.SharedContext
{
    public static class WeakReferenceExt
    {
        public static T GetTargetOrDefault<T>(this WeakReference<T> reference) where T : class
        {
            T target = default(T);
            reference?.TryGetTarget(out target);
            return target;
        }
    }
}
