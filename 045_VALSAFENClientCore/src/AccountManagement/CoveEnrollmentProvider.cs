/*
 * Asks the client web service for a Cove enrollment, sending the account's auth token and login
 * along with the installation id and computer name. A refusal, a missing result or an exception is
 * logged as a warning and returned as null, so callers must check for null instead of catching.
 */
using System;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.Cove;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.AccountManagement
{
	/// <summary>
	/// Requests a Cove enrollment for the account from the web service.
	/// </summary>
	public class CoveEnrollmentProvider : Logged
	{
		private readonly Account _account;

		public CoveEnrollmentProvider(Account account)
		{
			_account = account.AgainstNull(nameof(account));
		}

		public CoveEnrollment GetEnrollment()
		{
			using(var op = this.Operation())
			{
				try
				{
					using (var s = WS.Init<IClientService>())
					{
						var r = s.Channel.GetCoveEnrollment(new GetCoveEnrollmentRequest
						{
							AuthenticationToken = _account.AuthToken,
							InstallationId = Config.Instance.InstallationId,
							SystemName = Computer.GetComputerName(),
							UserName = _account.Login
						});
						// A null response or result counts as a refusal. The logged description is
						// then empty.
						if (r?.Result == null || !r.Result.IsSuccess())
						{
							op.Warn("Cove enrollment was refused. Server response: "+ r?.Result?.Description());
							return null;
						}

						return r.Enrollment;
					}
				}
				catch(Exception ex)
				{
					op.Warn(ex);
					return null;
				}
			}
		}
	}
}
