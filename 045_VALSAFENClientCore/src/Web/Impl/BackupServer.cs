/*
 * Client for the backup server's remote calls: uploading file records or hashes for protection,
 * getting upload locations and direct or temporary cloud upload access, deleting and extracting
 * server-side packages, fetching and checking the encryption key, and asking whether any backups
 * exist. Each public method builds its request once, then passes a delegate to CallWebWithRetry
 * with the executor; inside that delegate a second delegate goes to AuthHelper.CallWithTokenRenew.
 * The inner delegate copies the login and token from the provider it is given into the request,
 * calls the service, and throws InvalidAuthTokenException when the reply reports a bad token or
 * user. After the call, the reply code decides between returning data, returning false or
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using Operations;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using PackageExtractionFailedException = DorbeVex.ObraLio.Exceptions.PackageExtractionFailedException;

namespace VALSAFEN.Client.Core.Web.Impl
{
	/// <summary>
	/// Takes its login and token from the shared credentials provider at each call rather than
	/// caching them, so a renewed token is picked up on the next attempt.
	/// </summary>
	public class BackupServer : RemoteServer, IBackupServer, IRemoteServer
	{
		/// <summary>
		/// Sent as SystemName in the protect requests.
		/// </summary>
		private readonly string _machineName;
		private readonly ICredentialsProvider _credentialsProvider;

		/// <summary>
		/// The base class receives the provider's Credentials as read at construction; a null
		/// provider throws NullReferenceException here, before any field is set.
		/// </summary>
		public BackupServer(ICredentialsProvider credentialsProvider, string machineName, IWebBinding web = null)
			: base(credentialsProvider.Credentials, web)
		{
			_credentialsProvider = credentialsProvider;
			_machineName = machineName;
		}

		public ICredentialsProvider CredentialsProvider => _credentialsProvider;

		public override string ServerName => Web.BackupServerName;

		/// <summary>
		/// Sends all files in one request and returns the server's per-file results only when the
		/// reply is Success; a null reply or any other code ends in ProtectionFailedException.
		/// </summary>
		public IReadOnlyCollection<ProtectFileInfoResult> Protect(IReadOnlyCollection<ProtectFileInfo> files, WebExecutor executor)
		{
			Guard.AgainstNull(files, "files");
			using (Operation op = this.Operation(files.Count, "Protect"))
			{
				// The protect date keeps the local clock value but is marked Unspecified, so it
				// carries no Local kind in the request.
				ProtectRequest request = new ProtectRequest
				{
					ClientProtectDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified), 
					SystemName = _machineName, 
					Files = files.ToArray()
				};
				ProtectResult response = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IProtectSvc service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						// UserName and Token are set inside the delegate, not when the request is
						// built, so each attempt carries the provider's current values.
						request.UserName = cp.Login;
						request.Token = cp.AuthToken;
						VALSAFEN.Contracts.BackupServer.RDSS.ProtectResult result = service.Protect(request);
						// An invalid-token reply is turned into an exception thrown from the
						// delegate given to CallWithTokenRenew, rather than being returned as a
						// result.
						if (result.Result == VALSAFEN.Contracts.BackupServer.RDSS.ProtectResultEnum.InvalidToken)
						{
							throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
						}
						return result;
					}, CredentialsProvider, "Protect");
				});
				if (response != null && response.Result == ProtectResultEnum.Success)
				{
					op.Debug("Ok");
					return response.Files;
				}
				// A missing reply is reported as an empty response text; otherwise the enum name,
				// such as InvalidToken, becomes the text.
				string serverResponse = ((response == null) ? string.Empty : response.Result.ToString());
				op.Error("Server Response=[{0}]", serverResponse);
				throw ProtectFailed(serverResponse);
			}
		}

		/// <summary>
		/// Same flow as Protect, but sends file hashes instead of file records and logs nothing on
		/// success.
		/// </summary>
		public IReadOnlyCollection<ProtectByHashFileInfoResult> ProtectByHash(IReadOnlyCollection<ProtectByHashFileInfo> infos, WebExecutor executor)
		{
			Guard.AgainstNull(infos, "infos");
			using (Operation op = this.Operation(infos.Count, "ProtectByHash"))
			{
				ProtectByHashRequest request = new ProtectByHashRequest
				{
					ClientProtectDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified), 
					SystemName = _machineName, 
					Files = infos.ToArray()
				};
				ProtectByHashResult response = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IProtectSvc service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						request.UserName = cp.Login;
						request.Token = cp.AuthToken;
						VALSAFEN.Contracts.BackupServer.RDSS.ProtectByHashResult result = service.ProtectByHash(request);
						if (result.Result == VALSAFEN.Contracts.BackupServer.RDSS.ProtectResultEnum.InvalidToken)
						{
							throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
						}
						return result;
					}, CredentialsProvider, "ProtectByHash");
				});
				if (response != null && response.Result == ProtectResultEnum.Success)
				{
					return response.Files;
				}
				string serverResponse = ((response == null) ? string.Empty : response.Result.ToString());
				op.Error("Server Response=[{0}]", serverResponse);
				throw ProtectFailed(serverResponse);
			}
		}

		/// <summary>
		/// Both callers here pass only the response text, so inner is null; Result keeps the raw
		/// text for callers that inspect it.
		/// </summary>
		private static ProtectionFailedException ProtectFailed(string serverResponse, Exception inner = null)
		{
			return new ProtectionFailedException(string.Format("There was an error while communicating with the server. Server response=[{0}]", serverResponse), inner)
			{
				Result = serverResponse
			};
		}

		/// <summary>
		/// Sizes below zero are rejected by the guard; zero is accepted.
		/// </summary>
		public string GetUploadPath(long size, WebExecutor executor)
		{
			Guard.AgainstLessZerro(size, "size");
			using (Operation op = this.Operation("GetUploadPath: for [{0}]...".F(size.ToSizeString())))
			{
				GetPhysicalPathRequest request = new GetPhysicalPathRequest
				{
					RequiredSpace = size
				};
				GetPhysicalPathResult result;
				// Tracks whether a maintenance period is in progress, so the started and completed
				// events each fire once per period.
				bool maintenanceMode = false;
				// Trace: first reply ServerInMaintenanceMode sets the flag, raises the started
				// event and sleeps 60000 ms (one minute); next reply Success clears the flag,
				// raises the completed event and ends the loop. A first reply that is not
				// maintenance leaves the flag false and the loop runs once. No limit is placed on
				// the number of waits.
				do
				{
					result = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IParamlist service)
					{
						return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
						{
							request.UserName = cp.Login;
							request.Token = cp.AuthToken;
							VALSAFEN.Contracts.BackupServer.RDSS.GetPhysicalPathResult value = service.GetPhysicalPath(request);
							if (value.Result == VALSAFEN.Contracts.BackupServer.RDSS.GetPhysicalPathResultEnum.InvalidToken)
							{
								throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
							}
							return value;
						}, CredentialsProvider, "GetUploadPath");
					});
					if (result.Result == GetPhysicalPathResultEnum.ServerInMaintenanceMode)
					{
						op.Warn("Server responded=[{0}]", result.Result);
						if (!maintenanceMode)
						{
							maintenanceMode = true;
							OnMaintenanceStarted();
						}
						op.Debug("Will retry in 1 minute.");
						// Blocks the calling thread for the whole wait.
						Thread.Sleep(60000);
					}
					else if (maintenanceMode)
					{
						maintenanceMode = false;
						OnMaintenanceCompleted();
					}
				}
				while (maintenanceMode);
				// Also covers any code other than Success reached after maintenance has ended.
				if (result.Result != GetPhysicalPathResultEnum.Success)
				{
					op.Error("Server response=[{0}]", result.Result);
					throw new BadBackupServerResponseException($"Can not get upload path from server: {result.Result}");
				}
				// TrimEnd drops all trailing separators of the local platform's kind, so with '\'
				// as separator "up\data\\" becomes "up\data".
				string path = result.PhysicalPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
				if (Log.IsDebugEnabled)
				{
					op.Debug("Ok. Server path=[{0}]", path);
				}
				return path;
			}
		}

		/// <summary>
		/// Returns true only for NoError; every other code is logged as a warning and returns false
		/// instead of throwing.
		/// </summary>
		public bool DeleteFile(string filePath, WebExecutor executor)
		{
			Guard.AgainstNullOrEmpty(filePath, "filePath");
			using (Operation op = this.Operation("DeleteFile: [{0}]...".F(filePath)))
			{
				VALSAFEN.Contracts.BackupServer.RDSS.deletePackage rv = CallWebWithRetry(executor, delegate (IBulkWebMethods service)
				{
					// Filled by the out parameter of deletePackageFile; a non-empty trace is
					// logged as an error but does not change the returned value.
					string trace = string.Empty;
					VALSAFEN.Contracts.BackupServer.RDSS.deletePackage returnValue = VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(ICredentialsProvider cp)
					{
						VALSAFEN.Contracts.BackupServer.RDSS.deletePackage value = service.deletePackageFile(cp.Login, null, filePath, out trace, cp.AuthToken);
						// For this call the server signals a bad token as InvalidUser, which is
						// mapped to the same exception as elsewhere.
						if (value == deletePackage.InvalidUser)
						{
							throw new InvalidAuthTokenException();
						}
						return value;
					}, CredentialsProvider, "DeleteFile");
					if (!string.IsNullOrEmpty(trace))
					{
						op.Error("Something wrong! Server trace=[{0}]", trace);
					}
					return returnValue;
				});
				if (rv == VALSAFEN.Contracts.BackupServer.RDSS.deletePackage.NoError)
				{
					op.Debug("Ok. Deleted.");
				}
				else
				{
					op.Warn("Failed to delete file '{0}' - {1}", filePath, rv);
				}
				return rv == VALSAFEN.Contracts.BackupServer.RDSS.deletePackage.NoError;
			}
		}

		/// <summary>
		/// Asks the server to prepare a packaged file for protection; returns nothing on success
		/// and throws PackageExtractionFailedException when the result code counts as failed.
		/// </summary>
		public void ExtractFile(string filePath, long fileSize, WebExecutor executor)
		{
			Guard.AgainstNullOrEmpty(filePath, "filePath");
			using (Operation op = this.Operation("ExtractFile: [{0}]...".F(filePath), 0L, ReportLogModes.Default, Operations.Logger.LogLevel.Debug))
			{
				VALSAFEN.Contracts.Shared.ResultCode returnValue = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.FMS.ProtectService.IProtectService service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						VALSAFEN.Contracts.Shared.ResultCode resultCode = service.PreparePackagedFilesForProtection(cp.Login, (string)null, filePath, fileSize, cp.AuthToken);
						op.Debug("Server returned code {0}", resultCode.ToString());
						// Both an invalid token and an invalid username or password are treated as
						// a token problem for this call.
						if (resultCode == VALSAFEN.Contracts.Shared.ResultCode.InvalidToken || resultCode == VALSAFEN.Contracts.Shared.ResultCode.InvalidUsernameOrPassword)
						{
							throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
						}
						return resultCode;
					}, CredentialsProvider, "ExtractFile");
				});

				if (returnValue.Failed())
				{
					// The exception message and ResultCodeDescription both carry the description
					// of the code.
					throw new PackageExtractionFailedException($"Server response=[{returnValue.Description()}]")
					{
						ResultCodeDescription = returnValue.Description()
					};
				}
			}
		}

		/// <summary>
		/// Two calls: fetch the key, then send its hash back for verification; the key is returned
		/// as a SecureString only when verification succeeds.
		/// </summary>
		public SecureString GetEncKey(WebExecutor executor)
		{
			// The account password is sent only for the Ultrasafe security type; for every other
			// type pwd is null.
			string pwd = ((CredentialsProvider.SecurityType == SecurityType.Ultrasafe) ? CredentialsProvider.Password : null);
			string key = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IProcess service)
			{
				using (this.Operation("GetEncKey: for [{0}]".F(CredentialsProvider.Login)))
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						return service.getenckey(cp.Login, pwd, cp.AuthToken);
					}, CredentialsProvider, "GetEncKey");
				}
			});
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Ok. Got enc key.");
			}
			// The key leaves the client only as a hash for this check.
			string hashed = ComputeHash(key);
			VerifyEncryptionKeyRequest request = new VerifyEncryptionKeyRequest
			{
				UserName = CredentialsProvider.Login, 
				EncryptionKeyHash = hashed, 
				Password = pwd
			};
			VALSAFEN.Contracts.Shared.ResultCode response = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.IClientService service)
			{
				using (this.Operation("Requesting VerifyEncryptionKey: for [{0}]".F(CredentialsProvider.Login)))
				{
					// Without a password the verification is authenticated by token, renewed
					// through CallWithTokenRenew; with a password the request goes out as built,
					// with no token.
					if (string.IsNullOrEmpty(pwd))
					{
						return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
						{
							request.AuthenticationToken = cp.AuthToken;
							return service.VerifyEncryptionKey(request);
						}, CredentialsProvider, "GetEncKey");
					}
					return service.VerifyEncryptionKey(request);
				}
			}).Result.ResultCode;
			switch (response)
			{
			case VALSAFEN.Contracts.Shared.ResultCode.Success:
				return key.ToSecureString();
			// UserExist from this call is treated as a key-hash mismatch and gets its own
			// exception type; every other non-Success code becomes ServerBadResponseException.
			case VALSAFEN.Contracts.Shared.ResultCode.UserExist:
				throw new InvalidEncryptionKeyHashException(response.Description());
			default:
				throw new ServerBadResponseException(response.Description());
			}
		}

		/// <summary>
		/// True only when the call succeeds, the error message is empty and at least one recovery
		/// entry comes back.
		/// </summary>
		public bool HasBackedUpFiles(WebExecutor executor)
		{
			using (Operation op = this.Operation("HasBackedUpFiles: [{0}]".F(CredentialsProvider.Login)))
			{
				bool result = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.IBackupDataService service)
				{
					string[] recoveryData = null;
					string errorMessage = string.Empty;
					VALSAFEN.Contracts.Shared.ResultCode resultCode = VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						// ThrowIfInvalidToken takes the place of the explicit token check used in
						// the other methods.
						VALSAFEN.Contracts.Shared.ResultCode value = service.GetRecoveryData(0L, 0L, cp.Login, 1, out recoveryData, out errorMessage, null, cp.AuthToken);
						value.ThrowIfInvalidToken();
						return value;
					}, CredentialsProvider, "HasBackedUpFiles");

					// A failed code and a non-empty error message are each thrown from inside the
					// retry delegate, before the entry count is looked at.
					if (!resultCode.IsSuccess())
					{
						op.Error("Server ResultCode=[{0}] ({1})", resultCode, resultCode.Description());
						throw new BadBackupServerResponseException("Server failed to response");
					}
					if (!string.IsNullOrEmpty(errorMessage))
					{
						op.Error("Server respose=[{0}]", errorMessage);
						throw new BadBackupServerResponseException("Server failed to response");
					}
					// A null array and an empty array both mean no backed-up files.
					return recoveryData != null && recoveryData.Length != 0;
				});
				if (Log.IsDebugEnabled)
				{
					op.Debug(result ? "HAS files" : "NO files");
				}
				return result;
			}
		}

		/// <summary>
		/// The whole result object is returned on Success so callers get every field the server
		/// filled in; any other code throws BadBackupServerResponseException.
		/// </summary>
		public GetDirectUploadUrlResult GetDirectUploadUrls(int filesCount, UploadUrlType uploadUrlType, WebExecutor executor)
		{
			using (Operation op = this.Operation(0L, "GetDirectUploadUrls: filesCount={0}, uploadUrlType={1}".F(filesCount, uploadUrlType), ReportLogModes.Default, Operations.Logger.LogLevel.Info, null, false))
			{
				Guard.AgainstNull(executor, "executor");
				// Token and UserName set here are overwritten in the delegate on every attempt;
				// Password stays as read at this point.
				GetDirectUploadUrlRequest request = new GetDirectUploadUrlRequest
				{
					FilesCount = filesCount,
					Token = _credentialsProvider.AuthToken,
					UserName = _credentialsProvider.Login,
					Password = _credentialsProvider.Password,
					UploadUrlType = uploadUrlType
				};
				GetDirectUploadUrlResult response = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IParamlist service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						request.UserName = cp.Login;
						request.Token = cp.AuthToken;
						VALSAFEN.Contracts.BackupServer.RDSS.GetDirectUploadUrlResult value = service.GetDirectUploadUrl(request);
						if (value.Result == VALSAFEN.Contracts.BackupServer.RDSS.GetDirectUploadUrlResultEnum.InvalidToken)
						{
							throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
						}
						return value;
					}, CredentialsProvider, "GetDirectUploadUrls");
				});
				if (response.Result == GetDirectUploadUrlResultEnum.Success)
				{
					return response;
				}
				op.Error("Server ResultCode=[{0}]", response.Result);
				throw new BadBackupServerResponseException("Server failed to response");
			}
		}

		/// <summary>
		/// Asks where the migration artifact of this device may go; the result is handed back as
		/// the server gave it.
		/// </summary>
		public GetMigrationArtifactUploadUrlResult GetMigrationArtifactUploadUrl(MigrationArtifactKind kind, VALSAFEN.Client.Core.Engines.Migration.MigrationDevice device, string keyId, long contentLength, WebExecutor executor)
		{
			using (Operation op = this.Operation(0L, "GetMigrationArtifactUploadUrl: kind={0}, length={1}".F(kind, contentLength), ReportLogModes.Default, Operations.Logger.LogLevel.Info, null, false))
			{
				Guard.AgainstNull(device, "device");
				Guard.AgainstNull(executor, "executor");
				GetMigrationArtifactUploadUrlRequest request = new GetMigrationArtifactUploadUrlRequest
				{
					Kind = kind,
					InstallationId = device.InstallationId,
					SystemName = device.SystemName,
					MigrationInstanceId = device.MigrationInstanceId,
					MigrationKeyId = keyId,
					ContentLength = contentLength,
					Password = _credentialsProvider.Password
				};
				// The result is returned whatever its Result code; only InvalidUserNameOrPassword
				// is turned into a token exception.
				return CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IParamlist service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						request.UserName = cp.Login;
						request.Token = cp.AuthToken;
						GetMigrationArtifactUploadUrlResult value = service.GetMigrationArtifactUploadUrl(request);
						if (value.Result == GetMigrationArtifactUploadUrlResultEnum.InvalidUserNameOrPassword)
						{
							throw new VALSAFEN.Client.Core.Exceptions.InvalidAuthTokenException();
						}
						return value;
					}, CredentialsProvider, "GetMigrationArtifactUploadUrl");
				});
			}
		}

		/// <summary>
		/// The temporary AWS keys, bucket and key prefix of the session sessionId (a new session
		/// when null), for uploads straight to AWS storage.
		/// </summary>
		public AwsTemporaryCredentialsInfo GetAwsTemporaryCredentials(WebExecutor executor, string sessionId)
		{
			using (Operation op = this.Operation(0L, "GetAwsTemporaryCredentials", ReportLogModes.Default, Operations.Logger.LogLevel.Info, null, false))
			{
				Guard.AgainstNull(executor, "executor");
				GetAwsTemporaryCredentialsRequest request = new GetAwsTemporaryCredentialsRequest { SessionId = sessionId };
				// No reply code is mapped to a token exception for this call; any code other than
				// Success throws BadBackupServerResponseException after the call returns.
				GetAwsTemporaryCredentialsResult response = CallWebWithRetry(executor, delegate (VALSAFEN.Contracts.BackupServer.RDSS.IParamlist service)
				{
					return VALSAFEN.Client.Core.Secure.AuthHelper.CallWithTokenRenew(delegate(VALSAFEN.Client.Core.Secure.ICredentialsProvider cp)
					{
						request.UserName = cp.Login;
						request.Token = cp.AuthToken;
						return service.GetAwsTemporaryCredentials(request);
					}, CredentialsProvider, "GetAwsTemporaryCredentials");
				});
				if (response.Result == GetAwsTemporaryCredentialsResultEnum.Success)
				{
					return response.Credentials;
				}
				op.Error("Server ResultCode=[{0}]", response.Result);
				throw new BadBackupServerResponseException("Server failed to response");
			}
		}

		/// <summary>
		/// Encodes the string as UTF-8, hashes it with the algorithm from Sha256HashCalculator and
		/// returns the digest as hex from HashHelper.ByteArrayToHex; the algorithm object is
		/// disposed after each call.
		/// </summary>
		private static string ComputeHash(string aString)
		{
			string result;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(aString);
			using (HashAlgorithm hashAlgorithm = new Sha256HashCalculator().NewHashAlgorithm())
			{
				result = HashHelper.ByteArrayToHex(hashAlgorithm.ComputeHash(bytes));
			}
			return result;
		}
	}
}
