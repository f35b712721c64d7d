/*
 * Holds the dependencies a cache is built from. The network manager and account are fixed at
 * construction and checked against null. The event bus, cancellation, fingerprint calculator and
 * factory are settable and stay null until assigned. The file remover and filter are created
 * lazily on first read unless set beforehand.
 */
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.Caching
{
	public class CacheParams : ICacheParams
	{
		public CacheParams(Account account, INetworkManager networkManager)
		{
			_networkManager = Guard.AgainstNull(networkManager, "networkManager");
			_account = Guard.AgainstNull(account, "account");
		}
		#region ICacheParams Members

		private IFileRemover _remover;
		private ICacheFilter _filter;
		private readonly INetworkManager _networkManager;

		public INetworkManager NetworkManager
		{
			get { return _networkManager; }
		}

		private readonly Account _account;

		public Account Account
		{
			get { return _account; }
		}

		private IEventBus _bus;

		public IEventBus EventBus
		{
			get { return _bus; }
			set { _bus = value; }
		}

		private ICancellation _cancellation;

		public ICancellation UserCancellation
		{
			get { return _cancellation; }
			set { _cancellation = value; }
		}

		private IFingerprintCalculator _fingerprintCalculator;

		public IFingerprintCalculator FingerprintCalculator
		{
			get { return _fingerprintCalculator; }
			set { _fingerprintCalculator = value; }
		}

		public IFileRemover FileRemover
		{
			// Unless a remover was assigned, a CacheFileRemover over NetworkManager is created on
			// first read and then reused.
			get { return _remover ?? (_remover = new CacheFileRemover(NetworkManager)); }
			set { _remover = value; }
		}

		public ICacheFilter CacheFilter
		{
			// The filter captures Account.CacheLevel on first read, so a later change of level
			// takes effect only if a new filter is assigned here.
			get { return _filter ?? (_filter = new CacheFilter(Account.CacheLevel)); }
			set { _filter = value; }
		}

		private ICacheFactory _factory;
		public ICacheFactory CacheFactory {
			get { return _factory;}
			set { _factory = value; }
		}
		#endregion
	}
}
