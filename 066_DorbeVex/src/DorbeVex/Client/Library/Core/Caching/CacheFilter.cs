/*
 * Decides whether a data unit may be cached. It uses the configured cache level, the application's
 * extension allow-list and, below the All level, the account's floor and ceiling size thresholds.
 */
using DorbeVex.Common;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library.Core.Caching
{
	/// <summary>Encapsulate logic for determining whether file should be cached.</summary>
	public class CacheFilter : ICacheFilter
	{
		private readonly CacheLevel _cacheLevel;

		public CacheFilter(CacheLevel cacheLevel)
		{
			_cacheLevel = cacheLevel;
		}

		/// <summary>Determine whether a cached copy of <c>unit</c> is allowed.</summary>
		public bool CanCache(DataUnit unit)
		{
			// A null unit or a level of None always rejects, before the extension is checked.
			if (unit == null || _cacheLevel == CacheLevel.None)
				return false;

			bool allowed;
			// An allowed extension at level All is enough, and the size is then ignored.
			if ((allowed = ApplicationSettings.CanCacheExtension(unit.Extension))
				&& _cacheLevel == CacheLevel.All)
				return true;

			return allowed && CanCacheSize(unit.Size);
		}

		private bool CanCacheSize(long size)
		{
			Account account = Global.Account;
			// Both bounds are inclusive, compared after MB() conversion. With a floor of 1 and a
			// ceiling of 100, a 100 MB unit passes and a 101 MB unit does not. The account is read
			// from Global.Account on every call.
			return size >= account.IntlCacheFloorThresholdInMb.MB()
				   && !(size > account.IntlCacheCeilingThresholdInMb.MB());
		}
	}
}
