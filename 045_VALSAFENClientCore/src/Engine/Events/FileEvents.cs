/*
 * Fans each file event out to every subscribed listener in the order of subscription, so one
 * listener can stand in for many. Subscriptions live in a plain list with no locking. A listener
 * subscribed twice is called twice, and one Unsubscribe removes one of its entries. An exception
 * from a listener stops delivery to the listeners after it.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Engine.Events
{
	using System.Collections.Generic;

	internal class FileEvents : IFileEvents
	{
		private readonly List<IFileEventListener> listeners = new List<IFileEventListener>();

		public void Subscribe(IFileEventListener listener)
		{
			if (listener == null)
			{
				throw new ArgumentNullException("listener");
			}

			this.listeners.Add(listener);
		}

		public void Unsubscribe(IFileEventListener listener)
		{
			// Removing a listener that was never subscribed does nothing.
			this.listeners.Remove(listener);
		}

		public void UnsubscribeAll()
		{
			this.listeners.Clear();
		}

		#region Implementation of IFileErrorListener

		public void OnFailed(string path, Exception exception)
		{
			// If a listener subscribes or unsubscribes during this loop, the list enumerator
			// throws InvalidOperationException.
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnFailed(path, exception);
			}
		}

		public void OnSkipped(string path)
		{
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnSkipped(path); 
			}
		}

		#endregion

		#region Implementation of IFileEventListener

		public void OnUnchanged(IProtectRecord record)
		{
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnUnchanged(record);
			}
		}

		public void OnProtected(IProtectRecord record)
		{
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnProtected(record);
			}
		}

		public void OnProgress(IProgressItem item)
		{
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnProgress(item);
			}
		}

		public void OnHashCalculated(IProtectRecord record)
		{
			foreach (IFileEventListener listener in this.listeners)
			{
				listener.OnHashCalculated(record);
			}
		}

		#endregion
	}
}
