/*
 * Tracks windows by weak reference, keyed by registration time, so the most recently registered
 * live window can be found without keeping windows alive.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace VALSAFEN.SharedContext
{
    public class WindowManager 
    {
        private readonly ConcurrentDictionary<DateTime, WeakReference<IWindow>> _windows
            = new ConcurrentDictionary<DateTime, WeakReference<IWindow>>();

        /// <summary>
        /// Removes any earlier entry for the same window first, so re-registering moves it to
        /// newest.
        /// </summary>
        public void RegisterWindow(IWindow window)
        {
            UnregisterWindow(window);

            _windows.TryAdd(DateTime.Now, new WeakReference<IWindow>(window));
        }

        public void UnregisterWindow(IWindow window)
        {
            var pair = _windows.FirstOrDefault(item => item.Value.GetTargetOrDefault() == window);

            if (pair.Value == null)
                return;

            _windows.TryRemove(pair.Key, out WeakReference<IWindow> toRemove);
        }

        /// <summary>
        /// Looks only at the newest entry. Returns false when there are no entries or when that
        /// window was collected, even if older ones are still alive.
        /// </summary>
        public bool GetLastWindow(out IWindow window)
        {
            var lastPair = _windows.OrderByDescending(item => item.Key).FirstOrDefault();

            window = lastPair.Value.GetTargetOrDefault();

            return window != null;
        }
    }
}
