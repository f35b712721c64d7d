namespace CalnoNo {
    
    
    // The tables tbl_dirlist (protected folders), tbl_excludedDirList (excluded folders) and
    // tbl_Recover (backed-up file versions) of the client database, which the first commit does not
    // hold: the columns the TordeTro classes read and write, in the form of the generated tbl_config.
    public partial class VALSAFENDatabaseTables {
        
        public partial class tbl_dirlistDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            public tbl_dirlistDataTable() {
                this.TableName = "tbl_dirlist";
                this.Columns.Add(new global::System.Data.DataColumn("id_account", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tdname", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tuname", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("bLiveProtected", typeof(bool), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("foldersize", typeof(int), null, global::System.Data.MappingType.Element));
            }
            
            public global::System.Data.DataColumn id_accountColumn {
                get {
                    return this.Columns["id_account"];
                }
            }
            
            public global::System.Data.DataColumn tdnameColumn {
                get {
                    return this.Columns["tdname"];
                }
            }
            
            public global::System.Data.DataColumn tunameColumn {
                get {
                    return this.Columns["tuname"];
                }
            }
            
            public global::System.Data.DataColumn bLiveProtectedColumn {
                get {
                    return this.Columns["bLiveProtected"];
                }
            }
            
            public global::System.Data.DataColumn foldersizeColumn {
                get {
                    return this.Columns["foldersize"];
                }
            }
            
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            public tbl_dirlistRow Newtbl_dirlistRow() {
                return ((tbl_dirlistRow)(this.NewRow()));
            }
            
            public void Addtbl_dirlistRow(tbl_dirlistRow row) {
                this.Rows.Add(row);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new tbl_dirlistRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tbl_dirlistRow);
            }
        }
        
        public partial class tbl_dirlistRow : global::System.Data.DataRow {
            
            private tbl_dirlistDataTable tabletbl_dirlist;
            
            internal tbl_dirlistRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tabletbl_dirlist = ((tbl_dirlistDataTable)(this.Table));
            }
            
            public int id_account {
                get {
                    try {
                        return ((int)(this[this.tabletbl_dirlist.id_accountColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_dirlist.id_accountColumn] = value;
                }
            }
            
            public string tdname {
                get {
                    try {
                        return ((string)(this[this.tabletbl_dirlist.tdnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_dirlist.tdnameColumn] = value;
                }
            }
            
            public string tuname {
                get {
                    try {
                        return ((string)(this[this.tabletbl_dirlist.tunameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_dirlist.tunameColumn] = value;
                }
            }
            
            public bool bLiveProtected {
                get {
                    try {
                        return ((bool)(this[this.tabletbl_dirlist.bLiveProtectedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_dirlist.bLiveProtectedColumn] = value;
                }
            }
            
            public int foldersize {
                get {
                    try {
                        return ((int)(this[this.tabletbl_dirlist.foldersizeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_dirlist.foldersizeColumn] = value;
                }
            }
            
            public bool IsfoldersizeNull() {
                return this.IsNull(this.tabletbl_dirlist.foldersizeColumn);
            }
        }
        
        public partial class tbl_excludedDirListDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            public tbl_excludedDirListDataTable() {
                this.TableName = "tbl_excludedDirList";
                this.Columns.Add(new global::System.Data.DataColumn("idcnt", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("id_account", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tdname", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tuname", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("foldersize", typeof(int), null, global::System.Data.MappingType.Element));
            }
            
            public global::System.Data.DataColumn idcntColumn {
                get {
                    return this.Columns["idcnt"];
                }
            }
            
            public global::System.Data.DataColumn id_accountColumn {
                get {
                    return this.Columns["id_account"];
                }
            }
            
            public global::System.Data.DataColumn tdnameColumn {
                get {
                    return this.Columns["tdname"];
                }
            }
            
            public global::System.Data.DataColumn tunameColumn {
                get {
                    return this.Columns["tuname"];
                }
            }
            
            public global::System.Data.DataColumn foldersizeColumn {
                get {
                    return this.Columns["foldersize"];
                }
            }
            
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            public tbl_excludedDirListRow Newtbl_excludedDirListRow() {
                return ((tbl_excludedDirListRow)(this.NewRow()));
            }
            
            public void Addtbl_excludedDirListRow(tbl_excludedDirListRow row) {
                this.Rows.Add(row);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new tbl_excludedDirListRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tbl_excludedDirListRow);
            }
        }
        
        public partial class tbl_excludedDirListRow : global::System.Data.DataRow {
            
            private tbl_excludedDirListDataTable tabletbl_excludedDirList;
            
            internal tbl_excludedDirListRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tabletbl_excludedDirList = ((tbl_excludedDirListDataTable)(this.Table));
            }
            
            public int idcnt {
                get {
                    try {
                        return ((int)(this[this.tabletbl_excludedDirList.idcntColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_excludedDirList.idcntColumn] = value;
                }
            }
            
            public int id_account {
                get {
                    try {
                        return ((int)(this[this.tabletbl_excludedDirList.id_accountColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_excludedDirList.id_accountColumn] = value;
                }
            }
            
            public string tdname {
                get {
                    try {
                        return ((string)(this[this.tabletbl_excludedDirList.tdnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_excludedDirList.tdnameColumn] = value;
                }
            }
            
            public string tuname {
                get {
                    try {
                        return ((string)(this[this.tabletbl_excludedDirList.tunameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_excludedDirList.tunameColumn] = value;
                }
            }
            
            public int foldersize {
                get {
                    try {
                        return ((int)(this[this.tabletbl_excludedDirList.foldersizeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_excludedDirList.foldersizeColumn] = value;
                }
            }
        }
        
        public partial class tbl_RecoverDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            public tbl_RecoverDataTable() {
                this.TableName = "tbl_Recover";
                this.Columns.Add(new global::System.Data.DataColumn("id_account", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tVlistpk", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tDeltapk", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tClientFname", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tDateClient", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tSpace", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tSysName", typeof(string), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("nVer", typeof(int), null, global::System.Data.MappingType.Element));
                this.Columns.Add(new global::System.Data.DataColumn("tFolderPath", typeof(string), null, global::System.Data.MappingType.Element));
            }
            
            public global::System.Data.DataColumn id_accountColumn {
                get {
                    return this.Columns["id_account"];
                }
            }
            
            public global::System.Data.DataColumn tVlistpkColumn {
                get {
                    return this.Columns["tVlistpk"];
                }
            }
            
            public global::System.Data.DataColumn tDeltapkColumn {
                get {
                    return this.Columns["tDeltapk"];
                }
            }
            
            public global::System.Data.DataColumn tClientFnameColumn {
                get {
                    return this.Columns["tClientFname"];
                }
            }
            
            public global::System.Data.DataColumn tDateClientColumn {
                get {
                    return this.Columns["tDateClient"];
                }
            }
            
            public global::System.Data.DataColumn tSpaceColumn {
                get {
                    return this.Columns["tSpace"];
                }
            }
            
            public global::System.Data.DataColumn tSysNameColumn {
                get {
                    return this.Columns["tSysName"];
                }
            }
            
            public global::System.Data.DataColumn nVerColumn {
                get {
                    return this.Columns["nVer"];
                }
            }
            
            public global::System.Data.DataColumn tFolderPathColumn {
                get {
                    return this.Columns["tFolderPath"];
                }
            }
            
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            public tbl_RecoverRow Newtbl_RecoverRow() {
                return ((tbl_RecoverRow)(this.NewRow()));
            }
            
            public void Addtbl_RecoverRow(tbl_RecoverRow row) {
                this.Rows.Add(row);
            }
            
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new tbl_RecoverRow(builder);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tbl_RecoverRow);
            }
        }
        
        public partial class tbl_RecoverRow : global::System.Data.DataRow {
            
            private tbl_RecoverDataTable tabletbl_Recover;
            
            internal tbl_RecoverRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tabletbl_Recover = ((tbl_RecoverDataTable)(this.Table));
            }
            
            public int id_account {
                get {
                    try {
                        return ((int)(this[this.tabletbl_Recover.id_accountColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.id_accountColumn] = value;
                }
            }
            
            public string tVlistpk {
                get {
                    try {
                        return ((string)(this[this.tabletbl_Recover.tVlistpkColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tVlistpkColumn] = value;
                }
            }
            
            public string tDeltapk {
                get {
                    try {
                        return ((string)(this[this.tabletbl_Recover.tDeltapkColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tDeltapkColumn] = value;
                }
            }
            
            public string tClientFname {
                get {
                    try {
                        return ((string)(this[this.tabletbl_Recover.tClientFnameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tClientFnameColumn] = value;
                }
            }
            
            public global::System.DateTime tDateClient {
                get {
                    try {
                        return ((global::System.DateTime)(this[this.tabletbl_Recover.tDateClientColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tDateClientColumn] = value;
                }
            }
            
            public int tSpace {
                get {
                    try {
                        return ((int)(this[this.tabletbl_Recover.tSpaceColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tSpaceColumn] = value;
                }
            }
            
            public string tSysName {
                get {
                    try {
                        return ((string)(this[this.tabletbl_Recover.tSysNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tSysNameColumn] = value;
                }
            }
            
            public int nVer {
                get {
                    try {
                        return ((int)(this[this.tabletbl_Recover.nVerColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.nVerColumn] = value;
                }
            }
            
            public string tFolderPath {
                get {
                    try {
                        return ((string)(this[this.tabletbl_Recover.tFolderPathColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Cannot get value because it is DBNull.", e);
                    }
                }
                set {
                    this[this.tabletbl_Recover.tFolderPathColumn] = value;
                }
            }
        }
    }
}
