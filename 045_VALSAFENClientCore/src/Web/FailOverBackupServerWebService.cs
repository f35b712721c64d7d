/*
 * Wraps a swappable IWebService<T> behind a fixed proxy channel. The BackupServerInterceptor
 * created in the constructor sets the inner service, and replaces it on failover, through the
 * explicit IWebServiceOwner<T>.Service property. Callers keep using Channel, which never changes,
 * while Address, the timeouts, Abort and Dispose act on whichever service is current. Attempts
 * sets the interceptor's retry limit.
 */
using System;
using System.ServiceModel.Channels;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Web
{
	public sealed class FailOverBackupServerWebService<T> : IWebServiceOwner<T>, IFailOverWebService<T>, IWebService<T>, IDisposable
	{
		private IWebService<T> _service;
		private T _channel;

		internal FailOverBackupServerWebService(IWebBinding binding, int timeoutSec, MessageVersion messageVersion)
		{
			if (binding == null)
				throw new ArgumentNullException("binding");

			_channel = (T)new BackupServerInterceptor<T>(this, binding, timeoutSec, messageVersion).GetTransparentProxy();
		}


		public Uri Address
		{
			get { return _service.Address; }
		}

		public T Channel
		{
			get { return _channel; }
		}

		public TimeSpan CloseTimeout
		{
			get { return _service.CloseTimeout; }
		}

		public TimeSpan OpenTimeout
		{
			get { return _service.OpenTimeout; }
		}

		public TimeSpan OperationTimeout
		{
			get { return _service.OperationTimeout; }
		}

		public TimeSpan ReceiveTimeout
		{
			get { return _service.ReceiveTimeout; }
		}

		public TimeSpan SendTimeout
		{
			get { return _service.SendTimeout; }
		}

		IWebService<T> IWebServiceOwner<T>.Service
		{
			get { return _service; }
			set { _service = value; }
		}

		public int? Attempts { get; set; }


		public void Abort()
		{
			_service.Abort();
		}

		public void Dispose()
		{
			((IDisposable)_service).Dispose();
		}
	}
}
