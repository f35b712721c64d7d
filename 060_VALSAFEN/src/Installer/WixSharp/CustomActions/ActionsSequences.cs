namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    /// <summary>
    /// Ordered list of all actions during the installation.
    /// 
    /// NOTE: At the time of installation, Local Path of Windows Installer is "C:\Windows\Installer\".
    /// The files are :
    ///     - C:\Windows\Installer\(Main_Project_Code_Guid)-MSI(Version).msi (default installation file)
    ///     - C:\Windows\Installer\(Upgrade_Code).msi (currently installed file). Please take care about multi-plateform, multi-version migrations.
    ///     
    /// IMPORTANT: https://www.microsoft.com/en-us/download/confirmation.aspx?id=54616
    /// </summary>
    public enum ActionsSequences : int
    {
        //-- New composants isolation -----------
        IsolateComponents = 950,

        //-- Uninstallation ------------
        VALSAFEN_ModifyInstallDirDuringUpgrade = 501,
        VALSAFEN_SetLocalPackagePathOfCurrentApp = 502,
        VALSAFEN_SetVersionAndProductNameOfCurrentApp = 503,
        TerminateAllRunningProcesses = 504,

        VALSAFEN_ProtectOldConfigs = 506,

        //-- Install directory -----------
        SetARPINSTALLLOCATION = 1010,

        VALSAFEN_WaitForExit = 1950,

        //Remove Permanent Files -----------
        SetPropertiesForRemovePermanentFiles = 6405,
        RemovePermanentFiles = 6406,

        //Move Other Files -----------
        SetPropertiesForMoveFile = 5796,
        MoveFile = 5797,
        SetPropertiesForSetLocale = 5798,
        SetLocale = 5799,

        //Manage Services -----------
        InstallServices = 5800,
        VALSAFEN_SetAgentServiceDelayed = 5810,

        // Restore old configs --------------
        VALSAFEN_SetPropertiesForRestoreOldConfigs = 5886,
        VALSAFEN_RestoreOldConfigs = 5887,
        VALSAFEN_UpgradeDatabase = 5888,

        //Remove Old Configs -----------
        SetPropertiesForRemoveOldConfigs = 5884,
        VALSAFEN_RemoveOldConfigs = 5885,

        //AlphaFS -------------------
        UpdateAlphaFS = 5891,

        StartServices = 5900,

        //Uninstall specific rules -----------
        VALSAFEN_ShortcutActions = 6401,
        VALSAFEN_MsiModifyLocalPackage = 6402,
        SetProteriesForUninstaller = 6403,
        VALSAFEN_Uninstaller = 6404,

        //ReBoot  ------------
        ScheduleReboot = 6410,

        //SharedCache -----------
        InitAccount = 6557,

        //Recovery -----------
        VALSAFEN_SetRecoveryModeForAgentService = 6590,

        //Instalation Rescue -----------
        InstallFinalize = 6600,
        LaunchValleLin = 6611,
    }
}
