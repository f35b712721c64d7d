/*
 * Wizard context for server backups: account, current server unit, servers, databases, server
 * manager, agent client, backup type and a first-run flag. Its BackupsetSize can be set, as it can
 * in IServerBackupStepPresenter.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards;

public interface IServerBackupWizardContext : IDisposable, WizardContext
{
	long BackupsetSize { get; set; }

	Account Account { get; }

	ServerUnit ServerUnit { get; }

	IEnumerable<ServerUnit> Servers { get; }

	IEnumerable<ServerDatabase> Databases { get; }

	ServerManager ServerManager { get; }

	bool FirstRun { get; }

	BackupType BackupType { get; }

	IAgentServiceClient AgentServiceClient { get; }
}
