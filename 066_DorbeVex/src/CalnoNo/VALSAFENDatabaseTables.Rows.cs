namespace CalnoNo {
    
    // The typed accessors of the tbl_config columns that Account reads and writes, in the form of the
    // generated ones in VALSAFENDatabaseTables.cs (that file holds them up to dAccFromDate).
    public partial class VALSAFENDatabaseTables {
        
        public partial class tbl_configRow {
            
            public System.DateTime dAccToDate {
                get {
                    try {
                        return ((System.DateTime)(this[this.tabletbl_config.dAccToDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.dAccToDateColumn] = value;
                }
            }
            
            public int id_account {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.id_accountColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.id_accountColumn] = value;
                }
            }
            
            public bool bLiveBackupEnabled {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bLiveBackupEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bLiveBackupEnabledColumn] = value;
                }
            }
            
            public string tFilterMaskString {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tFilterMaskStringColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tFilterMaskStringColumn] = value;
                }
            }
            
            public bool bInclusionFilterOn {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bInclusionFilterOnColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bInclusionFilterOnColumn] = value;
                }
            }
            
            public bool bExclusionFilterOn {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bExclusionFilterOnColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bExclusionFilterOnColumn] = value;
                }
            }
            
            public bool bEmailReportsToBeSent {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bEmailReportsToBeSentColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bEmailReportsToBeSentColumn] = value;
                }
            }
            
            public string tEmailAddressToSendReportsTo {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tEmailAddressToSendReportsToColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tEmailAddressToSendReportsToColumn] = value;
                }
            }
            
            public int numCachingLevel {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.numCachingLevelColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.numCachingLevelColumn] = value;
                }
            }
            
            public bool bFlag1 {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bFlag1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bFlag1Column] = value;
                }
            }
            
            public int iTotFiles {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.iTotFilesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.iTotFilesColumn] = value;
                }
            }
            
            public string ipAddressOfServerToUse {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.ipAddressOfServerToUseColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.ipAddressOfServerToUseColumn] = value;
                }
            }
            
            public bool haveDisplayedWelcomePopup {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.haveDisplayedWelcomePopupColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.haveDisplayedWelcomePopupColumn] = value;
                }
            }
            
            public bool bOpenFileBackupEnabled {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bOpenFileBackupEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bOpenFileBackupEnabledColumn] = value;
                }
            }
            
            public bool bShouldRunAsService {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bShouldRunAsServiceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bShouldRunAsServiceColumn] = value;
                }
            }
            
            public int numIntelliCacheThreshold {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.numIntelliCacheThresholdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.numIntelliCacheThresholdColumn] = value;
                }
            }
            
            public bool bPerformMissedBackups {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.bPerformMissedBackupsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.bPerformMissedBackupsColumn] = value;
                }
            }
        }
    }
}
