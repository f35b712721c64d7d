namespace CalnoNo {
    
    
    // The row-change event types of the typed DataSet that the generator writes beside the tables
    // (the first commit holds the tables without them).
    public partial class VALSAFENDatabaseTables {
        
        public delegate void tbl_configRowChangeEventHandler(object sender, tbl_configRowChangeEvent e);
        
        /// <summary>
        /// Row event argument class: the changed row, already cast, and what was done to it.
        /// </summary>
        public class tbl_configRowChangeEvent : global::System.EventArgs {
            
            private tbl_configRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            public tbl_configRowChangeEvent(tbl_configRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            public tbl_configRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}
