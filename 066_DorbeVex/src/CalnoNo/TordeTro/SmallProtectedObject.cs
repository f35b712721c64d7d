/*
 * Represents protected folders and files from the configuration database, each with its
 * live-protection flag. The two static loaders open the Jet database dbConfig.mdb in the
 * application folder. They read tbl_dirlist rows as folders and then tbl_protect rows as files,
 * returning both in one array. The account overload filters both queries by id_account; the other
 * reads every row. Save writes a changed flag back to the table that matches isFile, using the id
 * the object was loaded with.
 */
using System;
using System.Data;
using System.Data.OleDb;
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    public class SmallProtectedObject
    {
        public SmallProtectedObject() { }
        /// <summary>
        /// isFile decides which table and key column Save updates later, so it must match the table
        /// the id came from.
        /// </summary>
        public SmallProtectedObject(int id, string name, bool isProtected, bool isFile)
        {
            idObject = id;
            nameObject = name;
            isLiveProtected = isProtected;
            this.isFile = isFile;
        }

        /// <summary>
        /// Save treats this as recordid for files and idcnt for folders.
        /// </summary>
        int idObject;
        string nameObject;
        bool isLiveProtected;
        internal bool isFile = false;

        public string NameObject
        {
            get
            {
                return nameObject;
            }
        }

        public int IdObject
        {
            get
            {
                return idObject;
            }
        }

        public bool IsLiveProtected
        {
            get
            {
                return isLiveProtected;
            }
            set
            {
                isLiveProtected = value;
            }
        }

        public bool IsFile
        {
            get
            {
                return isFile;
            }
        }

        public override string ToString()
        {
            return nameObject;
        }

        public void Save()
        {
            // Uses a connection from DBManager rather than the Jet string built in the loaders,
            // opening it only when it is closed.
            OleDbConnection conn = DBManager.GetNewConnection();
            OleDbCommand command;
            if (isFile)
            {
                command = new OleDbCommand("update tbl_protect set bLiveProtected = ? where recordid = ?", conn);
            }
            else
            {
                command = new OleDbCommand("update tbl_dirlist set bLiveProtected = ? where idcnt = ?", conn);
            }

            // OleDb binds ? placeholders by position, not by name, so the flag must be added
            // before the id to match the SQL.
            command.Parameters.Add(new OleDbParameter("@protected", isLiveProtected));
            command.Parameters.Add(new OleDbParameter("@id", idObject));

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            command.ExecuteNonQuery();
            conn.Close();
        }

        public static SmallProtectedObject[] GetSmallProtectedObjects(int id)
        {
            // Builds the same Jet 4.0 connection string as the parameterless overload, with
            // dbConfig.mdb under the application path as its data source.
            string connectionString = String.Format("Provider=Microsoft.Jet.OLEDB.4.0;" +
                "User ID=Admin;" +
                "Data Source={1};" +
                "Mode=Share Deny None;" +
                "Extended Properties={0};" +
                "Jet OLEDB:System database={0};" +
                "Jet OLEDB:Registry Path={0};" +
                "Jet OLEDB:Engine Type=5;" +
                "Jet OLEDB:Database Locking Mode=1;" +
                "Jet OLEDB:Global Partial Bulk Ops=2;" +
                "Jet OLEDB:Global Bulk Transactions=1;" +
                "Jet OLEDB:Create System Database=False;" +
                "Jet OLEDB:Encrypt Database=False;" +
                "Jet OLEDB:Don't Copy Locale on Compact=False;" +
                "Jet OLEDB:Compact Without Replica Repair=False;" +
                "Jet OLEDB:SFP=False",
                String.Empty, Services.VALSAFENApplicationPath + @"\dbConfig.mdb");

            // Starts as an empty array, so no rows give an empty result rather than null. Each
            // row's object goes through Global.Attach, and the array it returns replaces sobj.
            SmallProtectedObject[] sobj = new SmallProtectedObject[0];
            OleDbConnection conn = new OleDbConnection(connectionString);
            OleDbCommand command = new OleDbCommand("select * from tbl_dirlist where id_account = ? order by bLiveProtected, tdname", conn);
            command.Parameters.Add(new OleDbParameter("@id_account", id));

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            OleDbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // select * is read by ordinal, so these reads depend on tbl_dirlist's column
                // order: id at 2, name at 0, live flag at 5. Folders get isFile false.
                SmallProtectedObject spo = new SmallProtectedObject(reader.GetInt32(2),
                    reader.GetString(0), reader.GetBoolean(5), false);
                sobj = (SmallProtectedObject[])Global.Attach(sobj, spo, typeof(SmallProtectedObject));
            }
            // The reader is closed before the second command runs on the same connection, which
            // stays open for it.
            reader.Close();

            // Folder rows come first in the result, each group sorted by bLiveProtected and then
            // by name. A new command is built here, so the account parameter is added again.
            command = new OleDbCommand("select * from tbl_protect where id_account = ? order by bLiveProtected, tFname", conn);
            command.Parameters.Clear();
            command.Parameters.Add(new OleDbParameter("@id_account", id));

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            reader = command.ExecuteReader();
            while (reader.Read())
            {
                // For tbl_protect the ordinals are id at 0, name at 2 and live flag at 9, with
                // isFile true.
                SmallProtectedObject spo = new SmallProtectedObject(reader.GetInt32(0),
                    reader.GetString(2), reader.GetBoolean(9), true);
                sobj = (SmallProtectedObject[])Global.Attach(sobj, spo, typeof(SmallProtectedObject));
            }
            reader.Close();
            conn.Close();

            return sobj;
        }

        /// <summary>
        /// Does the same two reads without the id_account filter, so objects of every account come
        /// back together, folders first.
        /// </summary>
        public static SmallProtectedObject[] GetSmallProtectedObjects()
        {
            string connectionString = String.Format("Provider=Microsoft.Jet.OLEDB.4.0;" +
                "User ID=Admin;" +
                "Data Source={1};" +
                "Mode=Share Deny None;" +
                "Extended Properties={0};" +
                "Jet OLEDB:System database={0};" +
                "Jet OLEDB:Registry Path={0};" +
                "Jet OLEDB:Engine Type=5;" +
                "Jet OLEDB:Database Locking Mode=1;" +
                "Jet OLEDB:Global Partial Bulk Ops=2;" +
                "Jet OLEDB:Global Bulk Transactions=1;" +
                "Jet OLEDB:Create System Database=False;" +
                "Jet OLEDB:Encrypt Database=False;" +
                "Jet OLEDB:Don't Copy Locale on Compact=False;" +
                "Jet OLEDB:Compact Without Replica Repair=False;" +
                "Jet OLEDB:SFP=False",
                String.Empty, Services.VALSAFENApplicationPath + @"\dbConfig.mdb");

            SmallProtectedObject[] sobj = new SmallProtectedObject[0];
            OleDbConnection conn = new OleDbConnection(connectionString);
            OleDbCommand command = new OleDbCommand("select * from tbl_dirlist order by bLiveProtected, tdname", conn);

            if (conn.State == ConnectionState.Closed)
                conn.Open();

            OleDbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                SmallProtectedObject spo = new SmallProtectedObject(reader.GetInt32(2),
                    reader.GetString(0), reader.GetBoolean(5), false);
                sobj = (SmallProtectedObject[])Global.Attach(sobj, spo, typeof(SmallProtectedObject));
            }
            reader.Close();

            command = new OleDbCommand("select * from tbl_protect order by bLiveProtected, tFname", conn);
            if (conn.State == ConnectionState.Closed)
                conn.Open();

            reader = command.ExecuteReader();
            while (reader.Read())
            {
                SmallProtectedObject spo = new SmallProtectedObject(reader.GetInt32(0),
                    reader.GetString(2), reader.GetBoolean(9), true);
                sobj = (SmallProtectedObject[])Global.Attach(sobj, spo, typeof(SmallProtectedObject));
            }
            reader.Close();
            conn.Close();

            return sobj;
        }
    }

}
