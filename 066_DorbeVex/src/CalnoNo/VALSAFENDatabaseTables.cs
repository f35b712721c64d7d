/*
 * Holds an in-memory table of per-user configuration rows, keyed by a unique username, with typed
 * access to its 52 columns. The table class creates its columns in a fixed order. The positional
 * values in the many-parameter add method depend on that order. New rows come from the table's row
 * factory override, so every row obtained through NewRow can be cast to the typed row class, whose
 * properties read and write through the table's column fields. Those fields are set by InitClass
 * when columns are created, or by InitVars after a clone, and must be in place before any typed
 * property is used; change and delete notifications go first to the standard DataTable events and
 * then to the typed events.
 */
namespace CalnoNo {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class VALSAFENDatabaseTables : global::System.Data.DataSet {
        public partial class tbl_configDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            /// <summary>
            /// Raised from OnRowChanged after the base DataTable has raised its own RowChanged
            /// event, with the row already cast to the typed row class; the action carried in the
            /// event tells a handler whether the row was added, changed, committed or rolled back.
            /// </summary>
            public event tbl_configRowChangeEventHandler tbl_configRowChanged;
            
            /// <summary>
            /// Raised from OnRowChanging before an add or edit is applied; an exception thrown by a
            /// handler propagates out of the operation that caused it, so the add or edit does not
            /// complete.
            /// </summary>
            public event tbl_configRowChangeEventHandler tbl_configRowChanging;
            
            /// <summary>
            /// Raised from OnRowDeleted after a row has been deleted; a handler reading typed
            /// properties of that row fails, because a deleted row has no current values left.
            /// </summary>
            public event tbl_configRowChangeEventHandler tbl_configRowDeleted;
            
            /// <summary>
            /// Raised from OnRowDeleting while the row still holds its current values, so a handler
            /// can read them or throw to stop the delete.
            /// </summary>
            public event tbl_configRowChangeEventHandler tbl_configRowDeleting;
            
            /// <summary>
            /// Adds a row made beforehand with Newtbl_configRow and filled through its typed
            /// setters. Rows.Add checks the table's rules here: a row whose tUsername is DBNull is
            /// refused because the column disallows nulls, a username already in the table fails
            /// the primary key, and a row that already belongs to a table is rejected with an
            /// ArgumentException.
            /// </summary>
            public void Addtbl_configRow(tbl_configRow row) {
                // If any check fails, the exception reaches the caller and the row stays detached.
                this.Rows.Add(row);
            }
            
            /// <summary>
            /// Builds, fills and adds a row in one call from 51 values given in column order, and
            /// returns the row just added so the caller can read the id the table generated for it.
            /// The 52nd column, id_account, has no parameter. Because every non-string parameter is
            /// a value type, rows made here start with a value in each of those columns. The same
            /// null and duplicate username failures as in the one-argument overload apply.
            /// </summary>
            public tbl_configRow Addtbl_configRow(string tUsername, string tPassword, string tSyncTime, string tSyncfreq, string tSyncValue, string tSchdComplete, int iHourlyIncrement, bool binstantsync, int nLoggedin, byte AutoSync, byte AutoLog, byte ProtectView, string D_path, string tCachePath, System.DateTime dNextSchdTime, int imissedevent, bool binstincomplete, string tUser, string tAccSpace, string tAccNo, string tUsedSpace, System.DateTime dAccFromDate, System.DateTime dAccToDate, System.DateTime dLastTimeAccountExpiredFormDisplayed, string tUserIP, int iTotFiles, string tUpdSpace, bool bFlag1, bool bPerformMissedBackups, System.DateTime tlastaccdate, int numberOfComputersUsingVALSAFEN, int spaceUsedOnOtherComputers, System.DateTime lastTimeSpaceConsumptionUpdated, int spaceUsedOnThisComputer, string ipAddressOfServerToUse, bool haveDisplayedWelcomePopup, bool bInclusionFilterOn, bool bExclusionFilterOn, string tFilterMaskString, int iNumberOfReferredUsers, bool bLiveBackupEnabled, bool bOpenFileBackupEnabled, bool bShouldRunAsService, string tServiceUsername, string tServicePassword, string tEmailAddressToSendReportsTo, bool bEmailReportsToBeSent, bool bShouldScheduledBackupsBeVisible, bool bShouldCloseBackupProgressAutomatically, int numCachingLevel, int numIntelliCacheThreshold) {
                // NewRow goes through NewRowFromBuilder below, which is why this cast succeeds;
                // the new row is detached and holds the columns' default values until the item
                // array overwrites them.
                tbl_configRow rowtbl_configRow = ((tbl_configRow)(this.NewRow()));
                // Values are assigned by position, so entry k lands in the k-th column created by
                // InitClass, and the parameter list mirrors that column order. Swapping two
                // parameters of the same type would silently store each value in the other's
                // column. A value the column type cannot take makes this assignment throw before
                // the row is added. The trailing null stands for id_account, so the auto-increment
                // column receives its generated number instead of an explicit value; with the
                // default seed 0 and step 1, ids count 0, 1, 2 in a fresh table.
                rowtbl_configRow.ItemArray = new object[] {
                        tUsername,
                        tPassword,
                        tSyncTime,
                        tSyncfreq,
                        tSyncValue,
                        tSchdComplete,
                        iHourlyIncrement,
                        binstantsync,
                        nLoggedin,
                        AutoSync,
                        AutoLog,
                        ProtectView,
                        D_path,
                        tCachePath,
                        dNextSchdTime,
                        imissedevent,
                        binstincomplete,
                        tUser,
                        tAccSpace,
                        tAccNo,
                        tUsedSpace,
                        dAccFromDate,
                        dAccToDate,
                        dLastTimeAccountExpiredFormDisplayed,
                        tUserIP,
                        iTotFiles,
                        tUpdSpace,
                        bFlag1,
                        bPerformMissedBackups,
                        tlastaccdate,
                        numberOfComputersUsingVALSAFEN,
                        spaceUsedOnOtherComputers,
                        lastTimeSpaceConsumptionUpdated,
                        spaceUsedOnThisComputer,
                        ipAddressOfServerToUse,
                        haveDisplayedWelcomePopup,
                        bInclusionFilterOn,
                        bExclusionFilterOn,
                        tFilterMaskString,
                        iNumberOfReferredUsers,
                        bLiveBackupEnabled,
                        bOpenFileBackupEnabled,
                        bShouldRunAsService,
                        tServiceUsername,
                        tServicePassword,
                        tEmailAddressToSendReportsTo,
                        bEmailReportsToBeSent,
                        bShouldScheduledBackupsBeVisible,
                        bShouldCloseBackupProgressAutomatically,
                        numCachingLevel,
                        numIntelliCacheThreshold,
                        null};
                // Adding is where the primary key and the not-null rule on tUsername are enforced;
                // a row with a duplicate or missing username throws here and is never added.
                this.Rows.Add(rowtbl_configRow);
                return rowtbl_configRow;
            }
            
            /// <summary>
            /// Searches the primary key, which is tUsername alone because InitClass registers that
            /// column's unique constraint as the primary key. Returns null when no row has the
            /// given username. Matching follows the table's CaseSensitive setting, which defaults
            /// to false, so a lookup for "Admin" finds a row stored as "admin"; for the same reason
            /// the key treats those two names as duplicates.
            /// </summary>
            public tbl_configRow FindBytUsername(string tUsername) {
                return ((tbl_configRow)(this.Rows.Find(new object[] {
                            tUsername})));
            }
            
            /// <summary>
            /// Hands out the enumerator of the live Rows collection, so foreach over the table
            /// yields each row as an object that can be cast to tbl_configRow.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            /// <summary>
            /// Copies the schema and constraints but not the rows.
            /// </summary>
            public override global::System.Data.DataTable Clone() {
                // base.Clone builds the new table through CreateInstance, so the result is a
                // tbl_configDataTable and this cast holds.
                tbl_configDataTable cln = ((tbl_configDataTable)(base.Clone()));
                // The clone owns new column objects, so InitVars looks each one up by name and
                // stores it in the clone's own column fields. Without this, the typed properties
                // of the clone's rows would not index with the clone's columns, and the DataRow
                // indexer rejects a column that belongs to another table.
                cln.InitVars();
                return cln;
            }
            
            /// <summary>
            /// Lets the base DataTable create an instance of this subclass, not a plain DataTable,
            /// when it clones or copies the table.
            /// </summary>
            protected override global::System.Data.DataTable CreateInstance() {
                return new tbl_configDataTable();
            }
            
            /// <summary>
            /// Rebinds every column field, 52 in all, to the column of the same name in this
            /// table's Columns collection. The string indexer returns null for a name it cannot
            /// find, so a missing or renamed column shows up later, when the matching row property
            /// is used, not here. This must run whenever the column objects are replaced, as Clone
            /// does.
            /// </summary>
            internal void InitVars() {
                this.columntUsername = base.Columns["tUsername"];
                this.columntPassword = base.Columns["tPassword"];
                this.columntSyncTime = base.Columns["tSyncTime"];
                this.columntSyncfreq = base.Columns["tSyncfreq"];
                this.columntSyncValue = base.Columns["tSyncValue"];
                this.columntSchdComplete = base.Columns["tSchdComplete"];
                this.columniHourlyIncrement = base.Columns["iHourlyIncrement"];
                this.columnbinstantsync = base.Columns["binstantsync"];
                this.columnnLoggedin = base.Columns["nLoggedin"];
                this.columnAutoSync = base.Columns["AutoSync"];
                this.columnAutoLog = base.Columns["AutoLog"];
                this.columnProtectView = base.Columns["ProtectView"];
                this.columnD_path = base.Columns["D_path"];
                this.columntCachePath = base.Columns["tCachePath"];
                this.columndNextSchdTime = base.Columns["dNextSchdTime"];
                this.columnimissedevent = base.Columns["imissedevent"];
                this.columnbinstincomplete = base.Columns["binstincomplete"];
                this.columntUser = base.Columns["tUser"];
                this.columntAccSpace = base.Columns["tAccSpace"];
                this.columntAccNo = base.Columns["tAccNo"];
                this.columntUsedSpace = base.Columns["tUsedSpace"];
                this.columndAccFromDate = base.Columns["dAccFromDate"];
                this.columndAccToDate = base.Columns["dAccToDate"];
                this.columndLastTimeAccountExpiredFormDisplayed = base.Columns["dLastTimeAccountExpiredFormDisplayed"];
                this.columntUserIP = base.Columns["tUserIP"];
                this.columniTotFiles = base.Columns["iTotFiles"];
                this.columntUpdSpace = base.Columns["tUpdSpace"];
                this.columnbFlag1 = base.Columns["bFlag1"];
                this.columnbPerformMissedBackups = base.Columns["bPerformMissedBackups"];
                this.columntlastaccdate = base.Columns["tlastaccdate"];
                this.columnnumberOfComputersUsingVALSAFEN = base.Columns["numberOfComputersUsingVALSAFEN"];
                this.columnspaceUsedOnOtherComputers = base.Columns["spaceUsedOnOtherComputers"];
                this.columnlastTimeSpaceConsumptionUpdated = base.Columns["lastTimeSpaceConsumptionUpdated"];
                this.columnspaceUsedOnThisComputer = base.Columns["spaceUsedOnThisComputer"];
                this.columnipAddressOfServerToUse = base.Columns["ipAddressOfServerToUse"];
                this.columnhaveDisplayedWelcomePopup = base.Columns["haveDisplayedWelcomePopup"];
                this.columnbInclusionFilterOn = base.Columns["bInclusionFilterOn"];
                this.columnbExclusionFilterOn = base.Columns["bExclusionFilterOn"];
                this.columntFilterMaskString = base.Columns["tFilterMaskString"];
                this.columniNumberOfReferredUsers = base.Columns["iNumberOfReferredUsers"];
                this.columnbLiveBackupEnabled = base.Columns["bLiveBackupEnabled"];
                this.columnbOpenFileBackupEnabled = base.Columns["bOpenFileBackupEnabled"];
                this.columnbShouldRunAsService = base.Columns["bShouldRunAsService"];
                this.columntServiceUsername = base.Columns["tServiceUsername"];
                this.columntServicePassword = base.Columns["tServicePassword"];
                this.columntEmailAddressToSendReportsTo = base.Columns["tEmailAddressToSendReportsTo"];
                this.columnbEmailReportsToBeSent = base.Columns["bEmailReportsToBeSent"];
                this.columnbShouldScheduledBackupsBeVisible = base.Columns["bShouldScheduledBackupsBeVisible"];
                this.columnbShouldCloseBackupProgressAutomatically = base.Columns["bShouldCloseBackupProgressAutomatically"];
                this.columnnumCachingLevel = base.Columns["numCachingLevel"];
                this.columnnumIntelliCacheThreshold = base.Columns["numIntelliCacheThreshold"];
                this.columnid_account = base.Columns["id_account"];
            }
            
            /// <summary>
            /// Creates the 52 columns in the order the positional item array in Addtbl_configRow
            /// relies on, each element-mapped with a fixed type and no expression, then adds the
            /// key constraint and the column rules. Adding, removing or moving a column here
            /// without the same change to that method's parameters and array shifts every later
            /// value into the wrong column.
            /// </summary>
            private void InitClass() {
                // tUsername is created first, matching the first entry of the item array and
                // serving as the key column.
                this.columntUsername = new global::System.Data.DataColumn("tUsername", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntUsername);
                this.columntPassword = new global::System.Data.DataColumn("tPassword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntPassword);
                this.columntSyncTime = new global::System.Data.DataColumn("tSyncTime", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntSyncTime);
                this.columntSyncfreq = new global::System.Data.DataColumn("tSyncfreq", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntSyncfreq);
                this.columntSyncValue = new global::System.Data.DataColumn("tSyncValue", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntSyncValue);
                this.columntSchdComplete = new global::System.Data.DataColumn("tSchdComplete", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntSchdComplete);
                this.columniHourlyIncrement = new global::System.Data.DataColumn("iHourlyIncrement", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columniHourlyIncrement);
                this.columnbinstantsync = new global::System.Data.DataColumn("binstantsync", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbinstantsync);
                this.columnnLoggedin = new global::System.Data.DataColumn("nLoggedin", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnLoggedin);
                // AutoSync, AutoLog and ProtectView are stored as byte, not bool, so they hold 0
                // to 255 and are read back as byte.
                this.columnAutoSync = new global::System.Data.DataColumn("AutoSync", typeof(byte), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoSync);
                this.columnAutoLog = new global::System.Data.DataColumn("AutoLog", typeof(byte), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoLog);
                this.columnProtectView = new global::System.Data.DataColumn("ProtectView", typeof(byte), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnProtectView);
                this.columnD_path = new global::System.Data.DataColumn("D_path", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnD_path);
                this.columntCachePath = new global::System.Data.DataColumn("tCachePath", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntCachePath);
                // DateTime columns are typed, so assigning a string or another type fails at the
                // indexer unless the value converts to DateTime.
                this.columndNextSchdTime = new global::System.Data.DataColumn("dNextSchdTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndNextSchdTime);
                this.columnimissedevent = new global::System.Data.DataColumn("imissedevent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnimissedevent);
                this.columnbinstincomplete = new global::System.Data.DataColumn("binstincomplete", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbinstincomplete);
                this.columntUser = new global::System.Data.DataColumn("tUser", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntUser);
                this.columntAccSpace = new global::System.Data.DataColumn("tAccSpace", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntAccSpace);
                this.columntAccNo = new global::System.Data.DataColumn("tAccNo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntAccNo);
                this.columntUsedSpace = new global::System.Data.DataColumn("tUsedSpace", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntUsedSpace);
                this.columndAccFromDate = new global::System.Data.DataColumn("dAccFromDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndAccFromDate);
                this.columndAccToDate = new global::System.Data.DataColumn("dAccToDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndAccToDate);
                this.columndLastTimeAccountExpiredFormDisplayed = new global::System.Data.DataColumn("dLastTimeAccountExpiredFormDisplayed", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columndLastTimeAccountExpiredFormDisplayed);
                this.columntUserIP = new global::System.Data.DataColumn("tUserIP", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntUserIP);
                this.columniTotFiles = new global::System.Data.DataColumn("iTotFiles", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columniTotFiles);
                this.columntUpdSpace = new global::System.Data.DataColumn("tUpdSpace", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntUpdSpace);
                this.columnbFlag1 = new global::System.Data.DataColumn("bFlag1", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbFlag1);
                this.columnbPerformMissedBackups = new global::System.Data.DataColumn("bPerformMissedBackups", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbPerformMissedBackups);
                this.columntlastaccdate = new global::System.Data.DataColumn("tlastaccdate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntlastaccdate);
                this.columnnumberOfComputersUsingVALSAFEN = new global::System.Data.DataColumn("numberOfComputersUsingVALSAFEN", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnumberOfComputersUsingVALSAFEN);
                this.columnspaceUsedOnOtherComputers = new global::System.Data.DataColumn("spaceUsedOnOtherComputers", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnspaceUsedOnOtherComputers);
                this.columnlastTimeSpaceConsumptionUpdated = new global::System.Data.DataColumn("lastTimeSpaceConsumptionUpdated", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnlastTimeSpaceConsumptionUpdated);
                this.columnspaceUsedOnThisComputer = new global::System.Data.DataColumn("spaceUsedOnThisComputer", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnspaceUsedOnThisComputer);
                this.columnipAddressOfServerToUse = new global::System.Data.DataColumn("ipAddressOfServerToUse", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnipAddressOfServerToUse);
                this.columnhaveDisplayedWelcomePopup = new global::System.Data.DataColumn("haveDisplayedWelcomePopup", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnhaveDisplayedWelcomePopup);
                this.columnbInclusionFilterOn = new global::System.Data.DataColumn("bInclusionFilterOn", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbInclusionFilterOn);
                this.columnbExclusionFilterOn = new global::System.Data.DataColumn("bExclusionFilterOn", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbExclusionFilterOn);
                this.columntFilterMaskString = new global::System.Data.DataColumn("tFilterMaskString", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntFilterMaskString);
                this.columniNumberOfReferredUsers = new global::System.Data.DataColumn("iNumberOfReferredUsers", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columniNumberOfReferredUsers);
                this.columnbLiveBackupEnabled = new global::System.Data.DataColumn("bLiveBackupEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbLiveBackupEnabled);
                this.columnbOpenFileBackupEnabled = new global::System.Data.DataColumn("bOpenFileBackupEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbOpenFileBackupEnabled);
                this.columnbShouldRunAsService = new global::System.Data.DataColumn("bShouldRunAsService", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbShouldRunAsService);
                this.columntServiceUsername = new global::System.Data.DataColumn("tServiceUsername", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntServiceUsername);
                this.columntServicePassword = new global::System.Data.DataColumn("tServicePassword", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntServicePassword);
                this.columntEmailAddressToSendReportsTo = new global::System.Data.DataColumn("tEmailAddressToSendReportsTo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columntEmailAddressToSendReportsTo);
                this.columnbEmailReportsToBeSent = new global::System.Data.DataColumn("bEmailReportsToBeSent", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbEmailReportsToBeSent);
                this.columnbShouldScheduledBackupsBeVisible = new global::System.Data.DataColumn("bShouldScheduledBackupsBeVisible", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbShouldScheduledBackupsBeVisible);
                this.columnbShouldCloseBackupProgressAutomatically = new global::System.Data.DataColumn("bShouldCloseBackupProgressAutomatically", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnbShouldCloseBackupProgressAutomatically);
                this.columnnumCachingLevel = new global::System.Data.DataColumn("numCachingLevel", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnumCachingLevel);
                this.columnnumIntelliCacheThreshold = new global::System.Data.DataColumn("numIntelliCacheThreshold", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnnumIntelliCacheThreshold);
                // id_account is the last column, matching the trailing null in the item array; it
                // carries no uniqueness or not-null rule here, so it is not part of the key.
                this.columnid_account = new global::System.Data.DataColumn("id_account", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnid_account);
                // The final true makes this constraint, named TablesKey3, the table's primary key,
                // which is what Rows.Find in FindBytUsername searches. Adding a second row with an
                // existing username, or changing a row's username to one already used, throws a
                // ConstraintException.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("TablesKey3", new global::System.Data.DataColumn[] {
                                this.columntUsername}, true));
                // With nulls refused, every row in the table holds a string in tUsername, which is
                // why its getter has no DBNull handling.
                this.columntUsername.AllowDBNull = false;
                this.columntUsername.Unique = true;
                // The seed and step keep their DataColumn defaults of 0 and 1; the null passed for
                // this column in Addtbl_configRow depends on this setting to get a generated id.
                this.columnid_account.AutoIncrement = true;
            }
            
            /// <summary>
            /// Returns a detached typed row for the caller to fill before passing it to the
            /// one-argument Addtbl_configRow. Until then it is not in Rows and FindBytUsername
            /// cannot see it, and every column holds its default, so reading a getter other than
            /// tUsername throws StrongTypingException.
            /// </summary>
            public tbl_configRow Newtbl_configRow() {
                return ((tbl_configRow)(this.NewRow()));
            }
            
            /// <summary>
            /// DataTable calls this for each row it creates, including through NewRow, which makes
            /// every row of this table a tbl_configRow and lets the casts in the add and new-row
            /// methods succeed.
            /// </summary>
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new tbl_configRow(builder);
            }
            
            /// <summary>
            /// Tells DataTable which row type to use when it allocates arrays of rows for this
            /// table.
            /// </summary>
            protected override global::System.Type GetRowType() {
                return typeof(tbl_configRow);
            }
            
            /// <summary>
            /// The base call comes first so the ordinary RowChanged event fires before the typed
            /// one. e.Action is passed on so a handler can tell an add from an edit or a commit,
            /// and the null check skips the typed event when nobody has subscribed.
            /// </summary>
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.tbl_configRowChanged != null)) {
                    this.tbl_configRowChanged(this, new tbl_configRowChangeEvent(((tbl_configRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Same order as OnRowChanged but before the change is applied; a handler that throws
            /// aborts the add or edit.
            /// </summary>
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.tbl_configRowChanging != null)) {
                    this.tbl_configRowChanging(this, new tbl_configRowChangeEvent(((tbl_configRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Handlers get the row in its deleted state; its typed getters throw because no
            /// current version remains.
            /// </summary>
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.tbl_configRowDeleted != null)) {
                    this.tbl_configRowDeleted(this, new tbl_configRowChangeEvent(((tbl_configRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Runs while the row still has its current values, so a handler can read them or throw
            /// to stop the delete.
            /// </summary>
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.tbl_configRowDeleting != null)) {
                    this.tbl_configRowDeleting(this, new tbl_configRowChangeEvent(((tbl_configRow)(e.Row)), e.Action));
                }
            }
            
            /// <summary>
            /// Rows.Remove deletes the row and accepts that change at once, so the row leaves the
            /// collection instead of staying marked as deleted and no pending delete is left for
            /// later change tracking; the deleting and deleted events still fire.
            /// </summary>
            public void Removetbl_configRow(tbl_configRow row) {
                this.Rows.Remove(row);
            }
        }
        
        [global::System.Diagnostics.DebuggerStepThrough()]
        public partial class tbl_configRow : global::System.Data.DataRow {
            /// <summary>
            /// Table this row was created for, cached once in the constructor; each typed property
            /// reaches its column field through it.
            /// </summary>
            private tbl_configDataTable tabletbl_config;
            
            /// <summary>
            /// The builder comes from the DataTable that is creating the row, and the constructor
            /// is internal, so callers outside the assembly obtain rows through Newtbl_configRow or
            /// Addtbl_configRow.
            /// </summary>
            internal tbl_configRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                // The cast holds because rows of this type are created by NewRowFromBuilder in
                // tbl_configDataTable.
                this.tabletbl_config = ((tbl_configDataTable)(this.Table));
            }
            
            /// <summary>
            /// No DBNull handling here because the column refuses nulls in added rows; on a
            /// detached row never given a username, the cast throws a bare InvalidCastException
            /// instead of the StrongTypingException used by the other getters.
            /// </summary>
            public string tUsername {
                get {
                    // Indexes by the DataColumn object, not by name, so this depends on the
                    // table's column field having been set by InitClass or InitVars.
                    return ((string)(this[this.tabletbl_config.tUsernameColumn]));
                }
                set {
                    this[this.tabletbl_config.tUsernameColumn] = value;
                }
            }
            
            /// <summary>
            /// Pattern shared by every getter below. A column holding DBNull makes the cast throw
            /// InvalidCastException, which is rethrown as StrongTypingException with the original
            /// as its inner exception. For example, reading tPassword from a fresh row of
            /// Newtbl_configRow, before any value is set, throws this way.
            /// </summary>
            public string tPassword {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tPasswordColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                // Writes go through the DataRow indexer; on a row in the table this raises the
                // changing and changed events above unless the row is inside BeginEdit, and a
                // value that cannot convert to the column type throws.
                set {
                    this[this.tabletbl_config.tPasswordColumn] = value;
                }
            }
            
            public string tSyncTime {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tSyncTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tSyncTimeColumn] = value;
                }
            }
            
            public string tSyncfreq {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tSyncfreqColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tSyncfreqColumn] = value;
                }
            }
            
            public string tSyncValue {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tSyncValueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tSyncValueColumn] = value;
                }
            }
            
            public string tSchdComplete {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tSchdCompleteColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tSchdCompleteColumn] = value;
                }
            }
            
            /// <summary>
            /// For value-type columns the cast unboxes, so DBNull does not turn into a default such
            /// as 0 but ends in StrongTypingException.
            /// </summary>
            public int iHourlyIncrement {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.iHourlyIncrementColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.iHourlyIncrementColumn] = value;
                }
            }
            
            /// <summary>
            /// An unset bool column is not read as false; it throws like the other getters.
            /// </summary>
            public bool binstantsync {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.binstantsyncColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.binstantsyncColumn] = value;
                }
            }
            
            public int nLoggedin {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.nLoggedinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.nLoggedinColumn] = value;
                }
            }
            
            /// <summary>
            /// The byte parameter limits writes to 0 through 255; reads unbox the stored byte, and
            /// DBNull throws as elsewhere.
            /// </summary>
            public byte AutoSync {
                get {
                    try {
                        return ((byte)(this[this.tabletbl_config.AutoSyncColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.AutoSyncColumn] = value;
                }
            }
            
            public byte AutoLog {
                get {
                    try {
                        return ((byte)(this[this.tabletbl_config.AutoLogColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.AutoLogColumn] = value;
                }
            }
            
            public byte ProtectView {
                get {
                    try {
                        return ((byte)(this[this.tabletbl_config.ProtectViewColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.ProtectViewColumn] = value;
                }
            }
            
            /// <summary>
            /// Paths are plain strings with no checks here; whatever string was stored is returned
            /// unchanged.
            /// </summary>
            public string D_path {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.D_pathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.D_pathColumn] = value;
                }
            }
            
            public string tCachePath {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tCachePathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tCachePathColumn] = value;
                }
            }
            
            /// <summary>
            /// No fallback such as DateTime.MinValue is returned for an unset value; it throws.
            /// Rows built by Addtbl_configRow start with a value here, since that parameter is a
            /// non-nullable DateTime.
            /// </summary>
            public System.DateTime dNextSchdTime {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tabletbl_config.dNextSchdTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.dNextSchdTimeColumn] = value;
                }
            }
            
            /// <summary>
            /// Read as an int; a stored DBNull throws rather than yielding 0.
            /// </summary>
            public int imissedevent {
                get {
                    try {
                        return ((int)(this[this.tabletbl_config.imissedeventColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.imissedeventColumn] = value;
                }
            }
            
            public bool binstincomplete {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_config.binstincompleteColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.binstincompleteColumn] = value;
                }
            }
            
            /// <summary>
            /// tUser is a separate column from the key column tUsername and carries none of its
            /// uniqueness or not-null rules.
            /// </summary>
            public string tUser {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tUserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tUserColumn] = value;
                }
            }
            
            public string tAccSpace {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tAccSpaceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tAccSpaceColumn] = value;
                }
            }
            
            public string tAccNo {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tAccNoColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tAccNoColumn] = value;
                }
            }
            
            public string tUsedSpace {
                get {
                    try {
                        return ((string)(this[this.tabletbl_config.tUsedSpaceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_config.tUsedSpaceColumn] = value;
                }
            }
            
            /// <summary>
            /// Like every accessor in this class, this reads and writes through the column object
            /// cached on the table, so a table whose column fields were not rebound after its
            /// columns changed breaks these properties.
            /// </summary>
            public System.DateTime dAccFromDate {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tabletbl_config.dAccFromDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                // Assigning a DateTime replaces DBNull, after which the getter above returns the
                // value instead of throwing.
                set {
                    this[this.tabletbl_config.dAccFromDateColumn] = value;
                }
            }
        }
    }
}

#pragma warning restore 1591
