/*
 * Configures a build variant by overriding settings of its Build base class. This build cannot be
 * rebranded or delayed, is always authorized to run and may upgrade, offers business vault and
 * Azure Blob backups, and sends expired accounts to an upgrade page.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Shared;
using CalnoNo;
using Account = VALSAFEN.Client.Core.AccountManagement.User.Account;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Build.Home;

public class HomeBuild : VALSAFEN.Client.Core.Settings.Build
{
	public override bool IsRebrandable => false;

	/// <summary>
	/// The caption is the application name, a space, then three characters cast from numeric code
	/// points; the account argument is ignored.
	/// </summary>
	public override string WizardHomeAppCaption(Account account = null) => ApplicationSettings.ApplicationName + " " + (char)30115 + (char)20307 + (char)29256;

	public override string GetAccountExpiredLink(Credentials credentials)
	{
		return UpgradeHelper.BuildUpgradeUrl(credentials, UpgradePageSource.ExpiredPage);
	}

	public override BackupType AvailableBackupTypes => BackupType.BusinessVaultBackup | BackupType.AzureBlob;

	public override bool CanDelay => false;

	public override bool AuthorizedToRun => true;

	public override bool CanUpgrade => true;

	public bool UseExternalLibraryCommunicator => false;
}
