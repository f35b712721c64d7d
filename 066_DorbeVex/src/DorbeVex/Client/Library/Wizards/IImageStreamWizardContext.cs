/*
 * Wizard context for ImageStream backups. Folders and SelectedFolder can be set, while Account and
 * Settings are read-only.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Contracts.Pelnotia.ImageStream;

namespace DorbeVex.Client.Library.Wizards;

public interface IImageStreamWizardContext : IDisposable, WizardContext
{
	Account Account { get; }

	List<ImageStreamFolderUnit> Folders { get; set; }

	ImageStreamFolderUnit SelectedFolder { get; set; }

	ImageStreamSettings Settings { get; }
}
