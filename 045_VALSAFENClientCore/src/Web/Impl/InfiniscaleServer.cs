/*
 * Implements the client side of the account web service: password and security-type changes,
 * passphrase-hash checks, sign-up, authentication tokens, account info, MFA pins, monitoring and
 * bare-metal, ransomware, migration and URL settings. Almost every method follows one pattern. It
 * opens a service channel in a using block, registers the cancellation token to abort that
 * channel, makes one call, then checks the token again before reading the result. Failed result
 * codes are turned into exceptions. Newer token-based calls go through ExecuteRequest, which
 * refreshes the token and retries when the server rejects it. Credentials held by the base class
 * supply the login and password for most requests.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Operations;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Web.SignUp;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.Faults;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Requests;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Requests;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Results;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using DorbeVex.ObraLio.Contracts;
using IWebService = VALSAFEN.Contracts.Shared.IWebService<VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.IClientService>;

namespace VALSAFEN.Client.Core.Web.Impl
{
	/// <summary>
	/// Remote server client for the account service; each public method is one round trip, or a
	/// short retry loop, over a fresh channel.
	/// </summary>
	public class InfiniscaleServer : RemoteServer, IInfiniscaleServer, IRemoteServer
	{
		/// <summary>
		/// The referral code goes with both sign-up paths; the customer type code below is sent
		/// only by the trial sign-up.
		/// </summary>
		private const string VALSAFEN_REFERRAL_CODE = "REF000000";
		private const string VALSAFEN_CUSTOMER_TYPE_CODE = "HV550FT";

		public override string ServerName => Web.InfiniscaleServerName;

		/// <summary>
		/// The optional web binding is passed unchanged to the base class, which holds Web, WS and
		/// Credentials.
		/// </summary>
		public InfiniscaleServer(Credentials credentials, IWebBinding web = null)
			: base(credentials, web)
		{
		}

		/// <summary>
		/// Asks the server to confirm that the passphrase hash matches the account, authenticating
		/// with the stored login and password; it returns nothing on success.
		/// </summary>
		public void VerifyPassPhraseHash(string hash, CancellationToken cToken)
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info("VerifyPrivateKey(...) for [{0}]", Credentials.Login);
			}
			// Disposal runs in reverse, so the cancellation registration is released before the
			// channel, and the abort callback cannot reach a disposed channel.
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				VerifyPrivateKeyRequest request = new VerifyPrivateKeyRequest
				{
					UserName = Credentials.Login,
					Password = Credentials.Password,
					PrivateKeyHash = hash
				};
				VerifyPrivateKeyResult verifyPrivateKeyResult = web.Channel.VerifyPrivateKey(request);
				// This check runs after the call returns, so a cancellation that raced a completed
				// call is still raised instead of its result being used.
				cToken.ThrowIfCancellationRequested();
				// Any non-zero code counts as a failure; its description becomes the exception
				// message.
				if (verifyPrivateKeyResult.Result.ResultCode != 0)
				{
					throw new HashVerificationException(verifyPrivateKeyResult.Result.ResultCode.Description());
				}
				if (Log.IsDebugEnabled)
				{
					Log.Debug("ok");
				}
			}
		}

		/// <summary>
		/// Convenience overload that sends no sealed escrow.
		/// </summary>
		public void ChangeSecureType(SecurityType newSecurityType, string passPhraseHash, CancellationToken cToken)
		{
			ChangeSecureType(newSecurityType, passPhraseHash, null, cToken);
		}

		/// <summary>
		/// Switches the account's security type, sending the passphrase hash and an optional sealed
		/// escrow with the stored login and password.
		/// </summary>
		public void ChangeSecureType(SecurityType newSecurityType, string passPhraseHash, string sealedEscrow, CancellationToken cToken)
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info("ChangeAccountType(...) to [{0}] for [{1}]", newSecurityType, Credentials.Login);
			}
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				ChangeAccountSecurityTypeRequest request = new ChangeAccountSecurityTypeRequest
				{
					UserName = Credentials.Login,
					Password = Credentials.Password,
					AccountSecurityType = ToContactType(newSecurityType),
					PrivateKeyHash = passPhraseHash,
					SealedEscrow = sealedEscrow
				};
				ChangeAccountSecurityTypeResult changeAccountSecurityTypeResult = web.Channel.ChangeAccountSecurityType(request);
				cToken.ThrowIfCancellationRequested();
				if (changeAccountSecurityTypeResult.Result.ResultCode != 0)
				{
					throw new ChangeSecurityTypeException(changeAccountSecurityTypeResult.Result.ResultCode.Description());
				}
				if (Log.IsInfoEnabled)
				{
					Log.Info("ok, account type changed");
				}
			}
		}

		/// <summary>
		/// Enables or disables easy backup for this machine, identified by its machine name.
		/// </summary>
		public void ChangeEasybackupState(bool newState, CancellationToken cToken)
		{
			using (this.Operation(0L, "ChangeEasybackupState"))
			using (IWebService service = WS.Init<IClientService>())
			using (cToken.Register(delegate
			{
				service.Abort();
			}))
			{
				ChangeEasybackupStateRequest request = new ChangeEasybackupStateRequest
				{
					AuthenticationToken = GetAuthToken(cToken),
					Enable = newState,
					SystemName = Environment.MachineName
				};
				ChangeEasybackupStateResponse changeEasybackupStateResponse = service.Channel.ChangeEasybackupState(request);
				cToken.ThrowIfCancellationRequested();
				if (changeEasybackupStateResponse.Result.ResultCode != 0)
				{
					throw new ChangeEasyBackupStateException(changeEasybackupStateResponse.Result.ResultCode.Description());
				}
			}
		}

		/// <summary>
		/// Maps each of the four known security types to the contract value of the same name;
		/// anything else throws.
		/// </summary>
		private AccountSecurityType ToContactType(SecurityType stype)
		{
			return stype switch
			{
				SecurityType.Regular => AccountSecurityType.Regular, 
				SecurityType.Ultrasafe => AccountSecurityType.Ultrasafe, 
				SecurityType.UltrasafeMax => AccountSecurityType.UltrasafeMax, 
				SecurityType.UltraSafePrime => AccountSecurityType.UltraSafePrime, 
				_ => throw new ArgumentException($"Cannot find apropriate AccountType for '{stype}'"), 
			};
		}

		/// <summary>
		/// Changes the password on the server using the current login and password; the Credentials
		/// object itself is not updated here.
		/// </summary>
		public void ChangePassword(string newPassword, CancellationToken cToken)
		{
			if (Log.IsInfoEnabled)
			{
				Log.Info("ChangePassword(...) for [{0}]", Credentials.Login);
			}
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				MethodResult methodResult = web.Channel.ChangeAccountPassword(Credentials.Login, Credentials.Password, newPassword);
				cToken.ThrowIfCancellationRequested();
				if (!methodResult.IsSuccess())
				{
					throw new ServerBadResponseException(methodResult.ResultCode.Description());
				}
			}
			if (Log.IsInfoEnabled)
			{
				Log.Info("ok, password changed");
			}
		}

		/// <summary>
		/// Gets a token for the instance's stored credentials.
		/// </summary>
		public string GetAuthToken(CancellationToken cToken)
		{
			return GetAuthToken(Credentials, cToken);
		}

		/// <summary>
		/// Exchanges a login and password for an authentication token; the result is checked only
		/// after the channel is disposed.
		/// </summary>
		public string GetAuthToken(Credentials credentials, CancellationToken cToken)
		{
			Log.Info("GetAuthToken()...");
			GetAuthenticationTokenResult getAuthenticationTokenResult;
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				GetAuthenticationTokenRequest request = new GetAuthenticationTokenRequest
				{
					Username = credentials.Login,
					Password = credentials.Password
				};
				getAuthenticationTokenResult = web.Channel.GetAuthenticationToken(request);
				cToken.ThrowIfCancellationRequested();
			}
			if (!getAuthenticationTokenResult.Result.IsSuccess())
			{
				// The message includes the login and the server's result description, so failures
				// for different accounts can be told apart.
				throw new ServerBadResponseException($"({credentials.Login}) - [{getAuthenticationTokenResult.Result.Description()}]");
			}
			Log.Info("ok, got it");
			return getAuthenticationTokenResult.Token;
		}

		/// <summary>
		/// Creates a trial account with the fixed customer type and referral codes; the trial data
		/// supplies the name, email, secret question and answer, and phone number.
		/// </summary>
		public void SignUp(Credentials credentials, Trial trial, CancellationToken cToken)
		{
			string aCustomerTypeCode = VALSAFEN_CUSTOMER_TYPE_CODE;
			string aReferralCode = VALSAFEN_REFERRAL_CODE;
			if (Log.IsDebugEnabled)
			{
				Log.Debug("SignUp(login=[{0}], CTC=[{1}], RefCode=[{2}])", credentials.Login, aCustomerTypeCode, aReferralCode);
			}
			MethodResult methodResult;
			using (IWebService ws = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				ws.Abort();
			}))
			{
				methodResult = ws.Channel.CreateTrialAccount(trial.FirstName, credentials.Login, credentials.Password, trial.Email, aCustomerTypeCode, trial.IsUltraSafe, trial.SecretQuestion, trial.SecretAnswer, aReferralCode, trial.PhoneNumber);
				cToken.ThrowIfCancellationRequested();
			}
			// The raw result code is cast to ResultCode so Failed() and Description() can read it;
			// the server message is logged, or NONE when it is empty.
			ResultCode resultCode = (ResultCode)methodResult.ResultCode;
			if (resultCode.Failed())
			{
				Log.Error("There was an error on server while sign up. Server details: ResultCode=[{0}]; Details= {1}", resultCode, (!string.IsNullOrEmpty(methodResult.Message)) ? methodResult.Message : "NONE");
				throw new ServerBadResponseException(resultCode.Description());
			}
			Log.Debug("ok");
		}

		/// <summary>
		/// Creates a paid account; the card's secure fields are converted to plain strings only to
		/// fill the request.
		/// </summary>
		public void SignUp(Credentials credentials, Commercial commercial, CancellationToken cToken)
		{
			CreateAccountResult createAccountResult;
			using (IWebService ws = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				ws.Abort();
			}))
			{
				CreateAccountRequest request = new CreateAccountRequest
				{
					FullName = commercial.FirstName,
					Username = credentials.Login,
					Password = credentials.Password,
					Email = commercial.Email,
					ReferralCode = VALSAFEN_REFERRAL_CODE,
					PaymentPlanId = commercial.PaymentPlanId,
					NameOnCard = commercial.CreditCard.NameOnCard.ToInsecureString(),
					CreditCardType = commercial.CreditCard.CreditCardType,
					CreditCardNumber = commercial.CreditCard.CreditCardNumber.ToInsecureString(),
					CVV = commercial.CreditCard.CVV.ToInsecureString(),
					ExpirationMonth = commercial.CreditCard.ExpirationMonth,
					ExpirationYear = commercial.CreditCard.ExpirationYear
				};
				createAccountResult = ws.Channel.CreateAccount(request);
				cToken.ThrowIfCancellationRequested();
			}
			ResultCode resultCode = (ResultCode)createAccountResult.Result;
			if (resultCode.Failed())
			{
				Log.Error("There was an error on server while sign up. Server details: ResultCode=[{0}]; Details= {1}", resultCode, (!string.IsNullOrEmpty(createAccountResult.Message)) ? createAccountResult.Message : "NONE");
				// A payment failure gets its own exception type and a user-facing message, while
				// other failures carry the result description.
				if (resultCode == ResultCode.PaymentFailed)
				{
					throw new PaymentFailedException("Payment cannot be processed at this moment. Please try again later or contact support for more details.");
				}
				throw new ServerBadResponseException(resultCode.Description());
			}
		}

		/// <summary>
		/// Fetches account info with MFA data: the device is this installation, an authorisation
		/// lasts one hour, and the pin may be null.
		/// </summary>
		public IInfiniscaleAccount GetAccountInfo(Credentials credentials, IAppInfo appInfo, string mfaPin, CancellationToken cToken)
		{
			Log.Debug("GetAccountInfo()...");
			Guard.AgainstNull(appInfo, "appInfo");
			MfaData mfaData = new MfaData
			{
				DeviceAuthDuration = DeviceAuthDuration.OneHour,
				DeviceId = appInfo.InstallationId,
				Pin = mfaPin,
				IpProvidedByClient = GelLocalIpAddress()
			};
			GetAccountInfoResult accountInfoResult;
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				// The login and password come from the instance's Credentials, while the token
				// comes from the credentials argument.
				GetAccountInfoRequest request = new GetAccountInfoRequest
				{
					UserName = Credentials.Login,
					Password = Credentials.Password,
					ClientInfo = CreateClientInfo(appInfo),
					MfaData = mfaData,
					AuthenticationToken = credentials.AuthToken
				};
				accountInfoResult = web.Channel.GetAccountInfo(request);
				cToken.ThrowIfCancellationRequested();
			}
			// Check throws on a failed result or missing account info before any field of the
			// result is read.
			Check(accountInfoResult);
			Log.Debug("ok");
			Log.Debug("New authentication token valid for {0}", accountInfoResult.AccountInfo.AuthenticationTokenValidForTicks);
			// The password is encrypted through the web binding, and both the encrypted and plain
			// forms go into the returned account.
			WebCryptoService webCryptoService = new WebCryptoService(Web);
			string encryptedPassword = webCryptoService.EncryptString(Credentials.Password);
			return InfiniscaleAccount.FromAccountInfoResult(this, accountInfoResult, encryptedPassword, Credentials.Password);
		}

		/// <summary>
		/// Requests an MFA pin, first over the default transport and then, if that does not
		/// succeed, over the alternative transport.
		/// </summary>
		public RequestPinInfo RequestPin(string token, CancellationToken cToken)
		{
			RequestPinResult requestPinResult;
			RequestPinRequest request = new RequestPinRequest
			{
				AuthenticationToken = token,
				UseAlternativeTransport = false
			};
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				try
				{
					requestPinResult = web.Channel.RequestPin(request);
				}
				catch (XmlException)
				{
					throw new MfaAuthException(Resources.InfiniscaleServer_RequestPin_Could_not_send_security_code__MFA_is_not_configured_properly_);
				}
				cToken.ThrowIfCancellationRequested();
			}
			// Success needs both a successful result and an MFA state of Success; otherwise the
			// second attempt follows.
			if (requestPinResult.Result.IsSuccess() && requestPinResult.MfaResult == MfaAuthStateEnum.Success)
			{
				return new RequestPinInfo
				{
					MaskedPinDestination = requestPinResult.MaskedPinDestination,
					PinTransport = requestPinResult.PinTransport
				};
			}
			// Second attempt, with the same token but the alternative transport flag set.
			request = new RequestPinRequest
			{
				AuthenticationToken = token,
				UseAlternativeTransport = true
			};
			using (IWebService web = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				web.Abort();
			}))
			{
				try
				{
					requestPinResult = web.Channel.RequestPin(request);
				}
				catch (XmlException)
				{
					throw new MfaAuthException(Resources.InfiniscaleServer_RequestPin_Could_not_send_security_code__MFA_is_not_configured_properly_);
				}
				cToken.ThrowIfCancellationRequested();
			}
			if (requestPinResult.Result.IsSuccess() && requestPinResult.MfaResult == MfaAuthStateEnum.Success)
			{
				return new RequestPinInfo
				{
					MaskedPinDestination = requestPinResult.MaskedPinDestination,
					PinTransport = requestPinResult.PinTransport
				};
			}
			// Both transports failed; the last MFA state is passed with the exception so callers
			// can inspect it.
			throw new MfaAuthException(Resources.InfiniscaleServer_RequestPin_Could_not_send_security_code__MFA_is_not_configured_properly_, requestPinResult.MfaResult);
		}

		/// <summary>
		/// Reads the computer's monitoring settings from the central management service and returns
		/// whether to send events together with the ping interval.
		/// </summary>
		public Tuple<bool, int> GetMonitoringSettings(string token, string computer, CancellationToken cToken)
		{
			try
			{
				using IWebService<ICentralManagementService> ws = Web.Init<ICentralManagementService>();
				using (cToken.Register(delegate
				{
					ws.Abort();
				}))
				{
					var settings = ws.Channel.GetSettings(computer, Credentials.Login, token);
					cToken.ThrowIfCancellationRequested();
					return Tuple.Create(settings.DoSendEvents, settings.PingInterval);
				}
			}
			catch (FaultException<InvalidAuthenticationTokenFault> faultException)
			{
				Log.Warn("Server responded with invalid token=[{0}] while getting monitoring settings.", faultException.Detail.AuthenticationCode);
				throw new InvalidTokenException(Credentials.Login);
			}
		}

		/// <summary>
		/// Sends one monitoring event; the caller's event object is changed to carry the stored
		/// login as its account name.
		/// </summary>
		public void LogMonitoringEvent(string token, Event monitoringEvent, CancellationToken cToken)
		{
			monitoringEvent.AccountName = Credentials.Login;
			try
			{
				using IWebService<ICentralManagementService> ws = Web.Init<ICentralManagementService>();
				using (cToken.Register(delegate
				{
					ws.Abort();
				}))
				{
					// No cancellation check follows this call, since there is no result to
					// discard.
					ws.Channel.LogEvent(monitoringEvent, token);
				}
			}
			catch (FaultException<InvalidAuthenticationTokenFault> faultException)
			{
				Log.Warn("Server responded with invalid token=[{0}] while logging monitoring event.", faultException.Detail.AuthenticationCode);
				throw new InvalidTokenException(Credentials.Login);
			}
		}

		/// <summary>
		/// Sends client details to the server through the account-info call with no pin, only to
		/// report them; the returned account info is checked and then dropped.
		/// </summary>
		public void SendAppInfo(IAppInfo info, IInfiniscaleAccount accountInfo, CancellationToken cToken)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			ClientInfo clientInfo = CreateClientInfo(info);
			GetAccountInfoResult accountInfoResult;
			using (IWebService ws = Web.Init<IClientService>())
			using (cToken.Register(delegate
			{
				ws.Abort();
			}))
			{
				MfaData mfaData = new MfaData
				{
					DeviceAuthDuration = DeviceAuthDuration.OneHour,
					DeviceId = info.InstallationId,
					Pin = null,
					IpProvidedByClient = GelLocalIpAddress()
				};
				GetAccountInfoRequest request = new GetAccountInfoRequest
				{
					UserName = Credentials.Login,
					Password = Credentials.Password,
					ClientInfo = clientInfo,
					AuthenticationToken = accountInfo.AuthToken,
					MfaData = mfaData
				};
				accountInfoResult = ws.Channel.GetAccountInfo(request);
				cToken.ThrowIfCancellationRequested();
			}
			Check(accountInfoResult);
		}

		/// <summary>
		/// The token is read inside the request lambda, so each retry in ExecuteRequest picks up a
		/// token renewed by refreshToken.
		/// </summary>
		public BareMetalSettings GetBareMetalSettings(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			return ExecuteRequest("GetBareMetalSettings", (IWebService ws) => ws.Channel.GetBareMetalSettings(new GetBareMetalSettingsRequest
			{
				AuthenticationToken = getToken(),
				SystemName = Environment.MachineName
			}), (GetBareMetalSettingsResult response) => response.BareMetalSettings, refreshToken, 3, cToken);
		}

		public RansomwareSettings GetRansomwareSettings(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			return ExecuteRequest("GetRansomwareSettings", (IWebService ws) => ws.Channel.GetRansomwareSettings(new GetRansomwareSettingsRequest
			{
				AuthenticationToken = getToken(),
				SystemName = Environment.MachineName
			}), (GetRansomwareSettingsResult response) => response.Settings, refreshToken, 3, cToken);
		}

		/// <summary>
		/// The account's migration key; null when the server holds no well-formed one.
		/// </summary>
		public VALSAFEN.Client.Core.Engines.Migration.MigrationKey GetMigrationKey(Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			// This request also carries the stored login as the user name.
			return ExecuteRequest("GetMigrationKey", (IWebService ws) => ws.Channel.GetMigrationKey(new VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyRequest
			{
				UserName = Credentials.Login,
				AuthenticationToken = getToken()
			}), (VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyResult response) => VALSAFEN.Client.Core.Engines.Migration.MigrationKey.TryRead(response.KeyId, response.PublicKey), refreshToken, 3, cToken);
		}

		/// <summary>
		/// The identity projection lets ExecuteRequest still check the result code and retry,
		/// although the response is discarded.
		/// </summary>
		public void SetBareMetalSettings(BareMetalSettings settings, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			ExecuteRequest("SetBareMetalSettings", (IWebService ws) => ws.Channel.SetBareMetalSettings(new SetBareMetalSettingsRequest
			{
				AuthenticationToken = getToken(),
				SystemName = Environment.MachineName,
				BareMetalSettings = settings
			}), (SetBareMetalSettingsResult response) => response, refreshToken, 3, cToken);
		}

		/// <summary>
		/// Removes monitoring events that match the filter, with up to three attempts 500 ms apart
		/// and a token refresh after an invalid-token fault.
		/// </summary>
		public void RemoveMonitorEvents(RemoveMonitorEventFilter filter, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}
			if (getToken == null)
			{
				throw new ArgumentNullException("getToken");
			}
			if (refreshToken == null)
			{
				throw new ArgumentNullException("refreshToken");
			}
			bool run = true;
			// The counter starts at 3 and is decremented in the test, so the body runs with 2, 1
			// and 0; the sleep runs after each continue, but break skips it.
			for (int retriesCount = 3; retriesCount-- > 0 && run; Thread.Sleep(500))
			{
				// Only the attempt that sees the counter at 0, the third one, rethrows; earlier
				// failures are logged and retried.
				bool isLastAttempt = retriesCount == 0;
				try
				{
					using IWebService<ICentralManagementService> ws = WS.Init<ICentralManagementService>(1);
					using (cToken.Register(delegate
					{
						// Cancelling clears run and aborts the channel, so the loop ends at its
						// next test, without rethrowing if this was not the last attempt.
						run = false;
						ws.Abort();
					}))
					{
						// The account type argument is the enum's default value.
						ws.Channel.RemoveMonitorEvents(filter, getToken(), default(VALSAFEN.Contracts.CentralManagement.DataContracts.AccountType));
					}
				}
				catch (FaultException<InvalidAuthenticationTokenFault> faultException)
				{
					if (Log.IsWarnEnabled)
					{
						Log.Warn("Invalid authentication token - [{0}]", faultException.Detail.AuthenticationCode);
					}
					if (isLastAttempt)
					{
						throw;
					}
					// A failed refresh is logged and the loop still moves on to the next attempt,
					// using whatever token getToken then returns.
					try
					{
						refreshToken();
						continue;
					}
					catch (Exception ex2)
					{
						Log.Error("Failed to remove Monitor Events: {0}", ex2.Message);
						continue;
					}
				}
				catch (Exception ex)
				{
					Log.Error("Failed to remove Monitor Events: {0}", ex.Message);
					if (isLastAttempt)
					{
						throw;
					}
					continue;
				}
				// Reached only when the call succeeded.
				break;
			}
		}

		/// <summary>
		/// Asks the server for the URL of the given page type for this machine.
		/// </summary>
		public string ResolveUrl(PageUrlType pageUrlType, Func<string> getToken, Action refreshToken, CancellationToken cToken = default(CancellationToken))
		{
			return ExecuteRequest($"ResolveUrl({pageUrlType})", (IWebService ws) => ws.Channel.ResolveUrl(new ResolveUrlRequest
			{
				AuthenticationToken = getToken(),
				SystemName = Environment.MachineName,
				PageUrlType = pageUrlType
			}), (ResolveUrlResult response) => response.Url, refreshToken, 3, cToken);
		}

		/// <summary>
		/// Runs a token-authenticated request on one channel: it returns the projected result on
		/// success and refreshes the token after each invalid-token or access-denied code. Other
		/// codes, or using up all attempts, raise ServerBadResponseException.
		/// </summary>
		private TResult ExecuteRequest<TResponse, TResult>(string methodName, Func<IWebService, TResponse> requestor, Func<TResponse, TResult> getResult, Action refreshToken, int retriesOnInvalidToken = 3, CancellationToken cToken = default(CancellationToken)) where TResponse : ResponseBase
		{
			using (Operation operation = this.Operation($"ExecuteRequest '{methodName}'"))
			{
				// Wraps the requestor so that every attempt, not only the first, checks
				// cancellation before its response is used.
				Func<IWebService, TResponse> func = delegate(IWebService ws)
				{
					TResponse result = requestor(ws);
					cToken.ThrowIfCancellationRequested();
					return result;
				};
				using (IWebService ws = WS.Init<IClientService>())
				using (cToken.Register(delegate
				{
					ws.Abort();
				}))
				{
					TResponse obj = null;
					// Attempts equal retries plus one, with a minimum of one: the default 3 gives
					// 4 calls, and -5 gives 1.
					for (int n = 0; n < Math.Max(1, retriesOnInvalidToken + 1); n++)
					{
						obj = func(ws);
						operation.Info("{0} respose=[{1}]", methodName, obj.Result);
						if (obj.Result.ResultCode == ResultCode.Succeeded)
						{
							return getResult(obj);
						}
						// Only token errors are retried; any other failure code leaves the loop
						// and goes to the throw below.
						if (obj.Result == null || (obj.Result.ResultCode != ResultCode.InvalidToken && obj.Result.ResultCode != ResultCode.AccessDeniedByToken))
						{
							break;
						}
						if (refreshToken != null)
						{
							// The refresh also runs after the final failed attempt. With the
							// default of 3 and four invalid-token replies, refreshToken runs four
							// times and then the exception is thrown.
							refreshToken();
						}
					}
					throw new ServerBadResponseException(obj?.Result.Description() ?? "Unknown errror");
				}
			}
		}

		/// <summary>
		/// Unix is reported as Linux; any platform not listed throws ApplicationException.
		/// </summary>
		private OsType ToOsType(OsPlatform osPlatform)
		{
			return osPlatform switch
			{
				OsPlatform.Windows => OsType.Windows, 
				OsPlatform.OSX => OsType.OsX, 
				OsPlatform.Linux => OsType.Linux, 
				OsPlatform.Unix => OsType.Linux, 
				OsPlatform.iOS => OsType.iOS, 
				OsPlatform.Android => OsType.Android, 
				OsPlatform.WinPhone => OsType.WinPhone, 
				_ => throw new ApplicationException($"Invalid enum member {osPlatform}"), 
			};
		}

		/// <summary>
		/// Copies the application and OS details into the contract's ClientInfo, with the stored
		/// login as the user name and the 64-bit flag mapped to x64 or x32.
		/// </summary>
		private ClientInfo CreateClientInfo(IAppInfo info)
		{
			return new ClientInfo
			{
				UserName = Credentials.Login,
				InstallationId = info.InstallationId,
				InstallationDir = info.InstallationDir,
				EntityID = info.EntityID,
				SystemName = info.ComputerName,
				OperatingSystem = info.OperatingSystem,
				OsVersion = info.OsVersion,
				OsBits = (info.OsIs64Bits ? OsBits.x64 : OsBits.x32),
				OsType = ToOsType(info.OsPlatform),
				OsServicePack = info.OsServicePack,
				OsCulture = info.OsCulture,
				OsWinProductType = info.OsWinSuiteMask,
				OsWinSuiteMask = info.OsWinSuiteMask,
				ProductName = info.ProductName,
				ProductVersion = info.ProductVersion,
				ProductBuildType = info.ProductBuildType,
				ProductBuildForEntityId = info.ProductBuildForEntityId,
				ClrVersion = info.ClrVersion,
				PowerShellVersion = info.PowerShellVersion
			};
		}

		/// <summary>
		/// Finds a local IPv4 address to report for MFA, taking the first private address that is
		/// not loopback.
		/// </summary>
		private static string GelLocalIpAddress()
		{
			try
			{
				string text = IPAddressHelper.GetPrivateIP().FirstOrDefault((string ip) => ip != "127.0.0.1");
				if (!string.IsNullOrEmpty(text))
				{
					return text;
				}
				using Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP);
				// Connecting a UDP socket sends no packet; it only makes the OS pick a route, so
				// the local end point shows which interface would be used.
				socket.Connect("8.8.8.8", 65530);
				return (socket.LocalEndPoint as IPEndPoint).Address.ToString();
			}
			catch
			{
			}
			// Any failure in either lookup falls back to the loopback address, so the caller
			// always gets a value.
			return "127.0.0.1";
		}

		/// <summary>
		/// Validates an account-info result, preferring the server's own error text over the
		/// result-code description. A null result passes without an exception.
		/// </summary>
		private static void Check(GetAccountInfoResult result)
		{
			if (result != null)
			{
				if (!result.Result.IsSuccess())
				{
					throw new ServerBadResponseException(string.IsNullOrWhiteSpace(result.ServerSideErrorMessage) ? result.Result.Description() : result.ServerSideErrorMessage);
				}
				if (result.AccountInfo == null)
				{
					throw new MissingAccountInfoException();
				}
			}
		}
	}
}
