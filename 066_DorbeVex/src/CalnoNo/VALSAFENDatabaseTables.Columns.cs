namespace CalnoNo {
    
    
    // The column fields and accessors of the typed DataSet's tbl_configDataTable that the generator
    // writes (the first commit holds InitVars and InitClass, which set them, without them).
    public partial class VALSAFENDatabaseTables {
        
        public partial class tbl_configDataTable {
            
            // The generated constructor, which the first commit does not hold either: without it
            // InitClass never runs and the table has no columns.
            public tbl_configDataTable() {
                this.TableName = "tbl_config";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            private global::System.Data.DataColumn columntUsername;
            
            private global::System.Data.DataColumn columntPassword;
            
            private global::System.Data.DataColumn columntSyncTime;
            
            private global::System.Data.DataColumn columntSyncfreq;
            
            private global::System.Data.DataColumn columntSyncValue;
            
            private global::System.Data.DataColumn columntSchdComplete;
            
            private global::System.Data.DataColumn columniHourlyIncrement;
            
            private global::System.Data.DataColumn columnbinstantsync;
            
            private global::System.Data.DataColumn columnnLoggedin;
            
            private global::System.Data.DataColumn columnAutoSync;
            
            private global::System.Data.DataColumn columnAutoLog;
            
            private global::System.Data.DataColumn columnProtectView;
            
            private global::System.Data.DataColumn columnD_path;
            
            private global::System.Data.DataColumn columntCachePath;
            
            private global::System.Data.DataColumn columndNextSchdTime;
            
            private global::System.Data.DataColumn columnimissedevent;
            
            private global::System.Data.DataColumn columnbinstincomplete;
            
            private global::System.Data.DataColumn columntUser;
            
            private global::System.Data.DataColumn columntAccSpace;
            
            private global::System.Data.DataColumn columntAccNo;
            
            private global::System.Data.DataColumn columntUsedSpace;
            
            private global::System.Data.DataColumn columndAccFromDate;
            
            private global::System.Data.DataColumn columndAccToDate;
            
            private global::System.Data.DataColumn columndLastTimeAccountExpiredFormDisplayed;
            
            private global::System.Data.DataColumn columntUserIP;
            
            private global::System.Data.DataColumn columniTotFiles;
            
            private global::System.Data.DataColumn columntUpdSpace;
            
            private global::System.Data.DataColumn columnbFlag1;
            
            private global::System.Data.DataColumn columnbPerformMissedBackups;
            
            private global::System.Data.DataColumn columntlastaccdate;
            
            private global::System.Data.DataColumn columnnumberOfComputersUsingVALSAFEN;
            
            private global::System.Data.DataColumn columnspaceUsedOnOtherComputers;
            
            private global::System.Data.DataColumn columnlastTimeSpaceConsumptionUpdated;
            
            private global::System.Data.DataColumn columnspaceUsedOnThisComputer;
            
            private global::System.Data.DataColumn columnipAddressOfServerToUse;
            
            private global::System.Data.DataColumn columnhaveDisplayedWelcomePopup;
            
            private global::System.Data.DataColumn columnbInclusionFilterOn;
            
            private global::System.Data.DataColumn columnbExclusionFilterOn;
            
            private global::System.Data.DataColumn columntFilterMaskString;
            
            private global::System.Data.DataColumn columniNumberOfReferredUsers;
            
            private global::System.Data.DataColumn columnbLiveBackupEnabled;
            
            private global::System.Data.DataColumn columnbOpenFileBackupEnabled;
            
            private global::System.Data.DataColumn columnbShouldRunAsService;
            
            private global::System.Data.DataColumn columntServiceUsername;
            
            private global::System.Data.DataColumn columntServicePassword;
            
            private global::System.Data.DataColumn columntEmailAddressToSendReportsTo;
            
            private global::System.Data.DataColumn columnbEmailReportsToBeSent;
            
            private global::System.Data.DataColumn columnbShouldScheduledBackupsBeVisible;
            
            private global::System.Data.DataColumn columnbShouldCloseBackupProgressAutomatically;
            
            private global::System.Data.DataColumn columnnumCachingLevel;
            
            private global::System.Data.DataColumn columnnumIntelliCacheThreshold;
            
            private global::System.Data.DataColumn columnid_account;
            
            public global::System.Data.DataColumn tUsernameColumn {
                get {
                    return this.columntUsername;
                }
            }
            
            public global::System.Data.DataColumn tPasswordColumn {
                get {
                    return this.columntPassword;
                }
            }
            
            public global::System.Data.DataColumn tSyncTimeColumn {
                get {
                    return this.columntSyncTime;
                }
            }
            
            public global::System.Data.DataColumn tSyncfreqColumn {
                get {
                    return this.columntSyncfreq;
                }
            }
            
            public global::System.Data.DataColumn tSyncValueColumn {
                get {
                    return this.columntSyncValue;
                }
            }
            
            public global::System.Data.DataColumn tSchdCompleteColumn {
                get {
                    return this.columntSchdComplete;
                }
            }
            
            public global::System.Data.DataColumn iHourlyIncrementColumn {
                get {
                    return this.columniHourlyIncrement;
                }
            }
            
            public global::System.Data.DataColumn binstantsyncColumn {
                get {
                    return this.columnbinstantsync;
                }
            }
            
            public global::System.Data.DataColumn nLoggedinColumn {
                get {
                    return this.columnnLoggedin;
                }
            }
            
            public global::System.Data.DataColumn AutoSyncColumn {
                get {
                    return this.columnAutoSync;
                }
            }
            
            public global::System.Data.DataColumn AutoLogColumn {
                get {
                    return this.columnAutoLog;
                }
            }
            
            public global::System.Data.DataColumn ProtectViewColumn {
                get {
                    return this.columnProtectView;
                }
            }
            
            public global::System.Data.DataColumn D_pathColumn {
                get {
                    return this.columnD_path;
                }
            }
            
            public global::System.Data.DataColumn tCachePathColumn {
                get {
                    return this.columntCachePath;
                }
            }
            
            public global::System.Data.DataColumn dNextSchdTimeColumn {
                get {
                    return this.columndNextSchdTime;
                }
            }
            
            public global::System.Data.DataColumn imissedeventColumn {
                get {
                    return this.columnimissedevent;
                }
            }
            
            public global::System.Data.DataColumn binstincompleteColumn {
                get {
                    return this.columnbinstincomplete;
                }
            }
            
            public global::System.Data.DataColumn tUserColumn {
                get {
                    return this.columntUser;
                }
            }
            
            public global::System.Data.DataColumn tAccSpaceColumn {
                get {
                    return this.columntAccSpace;
                }
            }
            
            public global::System.Data.DataColumn tAccNoColumn {
                get {
                    return this.columntAccNo;
                }
            }
            
            public global::System.Data.DataColumn tUsedSpaceColumn {
                get {
                    return this.columntUsedSpace;
                }
            }
            
            public global::System.Data.DataColumn dAccFromDateColumn {
                get {
                    return this.columndAccFromDate;
                }
            }
            
            public global::System.Data.DataColumn dAccToDateColumn {
                get {
                    return this.columndAccToDate;
                }
            }
            
            public global::System.Data.DataColumn dLastTimeAccountExpiredFormDisplayedColumn {
                get {
                    return this.columndLastTimeAccountExpiredFormDisplayed;
                }
            }
            
            public global::System.Data.DataColumn tUserIPColumn {
                get {
                    return this.columntUserIP;
                }
            }
            
            public global::System.Data.DataColumn iTotFilesColumn {
                get {
                    return this.columniTotFiles;
                }
            }
            
            public global::System.Data.DataColumn tUpdSpaceColumn {
                get {
                    return this.columntUpdSpace;
                }
            }
            
            public global::System.Data.DataColumn bFlag1Column {
                get {
                    return this.columnbFlag1;
                }
            }
            
            public global::System.Data.DataColumn bPerformMissedBackupsColumn {
                get {
                    return this.columnbPerformMissedBackups;
                }
            }
            
            public global::System.Data.DataColumn tlastaccdateColumn {
                get {
                    return this.columntlastaccdate;
                }
            }
            
            public global::System.Data.DataColumn numberOfComputersUsingVALSAFENColumn {
                get {
                    return this.columnnumberOfComputersUsingVALSAFEN;
                }
            }
            
            public global::System.Data.DataColumn spaceUsedOnOtherComputersColumn {
                get {
                    return this.columnspaceUsedOnOtherComputers;
                }
            }
            
            public global::System.Data.DataColumn lastTimeSpaceConsumptionUpdatedColumn {
                get {
                    return this.columnlastTimeSpaceConsumptionUpdated;
                }
            }
            
            public global::System.Data.DataColumn spaceUsedOnThisComputerColumn {
                get {
                    return this.columnspaceUsedOnThisComputer;
                }
            }
            
            public global::System.Data.DataColumn ipAddressOfServerToUseColumn {
                get {
                    return this.columnipAddressOfServerToUse;
                }
            }
            
            public global::System.Data.DataColumn haveDisplayedWelcomePopupColumn {
                get {
                    return this.columnhaveDisplayedWelcomePopup;
                }
            }
            
            public global::System.Data.DataColumn bInclusionFilterOnColumn {
                get {
                    return this.columnbInclusionFilterOn;
                }
            }
            
            public global::System.Data.DataColumn bExclusionFilterOnColumn {
                get {
                    return this.columnbExclusionFilterOn;
                }
            }
            
            public global::System.Data.DataColumn tFilterMaskStringColumn {
                get {
                    return this.columntFilterMaskString;
                }
            }
            
            public global::System.Data.DataColumn iNumberOfReferredUsersColumn {
                get {
                    return this.columniNumberOfReferredUsers;
                }
            }
            
            public global::System.Data.DataColumn bLiveBackupEnabledColumn {
                get {
                    return this.columnbLiveBackupEnabled;
                }
            }
            
            public global::System.Data.DataColumn bOpenFileBackupEnabledColumn {
                get {
                    return this.columnbOpenFileBackupEnabled;
                }
            }
            
            public global::System.Data.DataColumn bShouldRunAsServiceColumn {
                get {
                    return this.columnbShouldRunAsService;
                }
            }
            
            public global::System.Data.DataColumn tServiceUsernameColumn {
                get {
                    return this.columntServiceUsername;
                }
            }
            
            public global::System.Data.DataColumn tServicePasswordColumn {
                get {
                    return this.columntServicePassword;
                }
            }
            
            public global::System.Data.DataColumn tEmailAddressToSendReportsToColumn {
                get {
                    return this.columntEmailAddressToSendReportsTo;
                }
            }
            
            public global::System.Data.DataColumn bEmailReportsToBeSentColumn {
                get {
                    return this.columnbEmailReportsToBeSent;
                }
            }
            
            public global::System.Data.DataColumn bShouldScheduledBackupsBeVisibleColumn {
                get {
                    return this.columnbShouldScheduledBackupsBeVisible;
                }
            }
            
            public global::System.Data.DataColumn bShouldCloseBackupProgressAutomaticallyColumn {
                get {
                    return this.columnbShouldCloseBackupProgressAutomatically;
                }
            }
            
            public global::System.Data.DataColumn numCachingLevelColumn {
                get {
                    return this.columnnumCachingLevel;
                }
            }
            
            public global::System.Data.DataColumn numIntelliCacheThresholdColumn {
                get {
                    return this.columnnumIntelliCacheThreshold;
                }
            }
            
            public global::System.Data.DataColumn id_accountColumn {
                get {
                    return this.columnid_account;
                }
            }
        }
    }
}
