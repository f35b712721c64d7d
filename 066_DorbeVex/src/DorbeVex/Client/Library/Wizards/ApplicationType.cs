namespace DorbeVex.Client.Library.Wizards;

/// <summary>
/// None is the default, 0.
/// </summary>
public enum ApplicationType
{
	None,
	Home,
	Business,
	// The sign-up choices of the editions (057 OnlineBackupWizardContextBusiness).
	BackupManager,
	OnlineBackupBusiness,
	InfiniScale,
	NetworkBackup,
	SqlServerAgent,
	SqlBrick,
	WindowsClient,
	OtherThickClient,
	Backup,
	VaultRecovery
}
