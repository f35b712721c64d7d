/*
 * Defines two types. FileVersion is a plain holder of a file version's keys, number, date and
 * size. Folder binds a folder name to its tbl_dirlist row for an account and collects the _File
 * objects added to it. Folder loads the matching row once at construction, or creates a new
 * unsaved row when none matches, and keeps only that row; nothing here writes it back to the
 * database.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using static CalnoNo.VALSAFENDatabaseTables;
using VALSAFENTreeViewControls = CalnoNo.Domain;


namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Mutable holder; the parameterless constructor leaves the strings null, the number 0 and the
    /// date at DateTime.MinValue.
    /// </summary>
    public class FileVersion
    {
        string tVlistpk;
        string tDeltapk;
        int nVer;
        DateTime dateVer;
        long sizeVer;

        public FileVersion()
        {
        }

        public FileVersion(string VListPK, string VDeltaPK, DateTime VersionDate, long VersionSize, int VersionNumber)
        {
            tVlistpk = VListPK;
            tDeltapk = VDeltaPK;
            nVer = VersionNumber;
            dateVer = VersionDate;
            sizeVer = VersionSize;
        }

        /// <summary>
        /// Номер версии файла
        /// </summary>
        public int VersionNumber
        {
            get
            {
                return nVer;
            }
            set
            {
                nVer = value;
            }
        }

        /// <summary>
        /// Дата версии файла
        /// </summary>
        public DateTime VersionDate
        {
            get
            {
                return dateVer;
            }
            set
            {
                dateVer = value;
            }
        }

        /// <summary>
        /// Размер файла
        /// </summary>
        public long VersionSize
        {
            get
            {
                return sizeVer;
            }
            set
            {
                sizeVer = value;
            }
        }

        /// <summary>
        /// VlistPK
        /// </summary>
        public string VlistPK
        {
            get
            {
                return tVlistpk;
            }
            set
            {
                tVlistpk = value;
            }
        }

        /// <summary>
        /// DeltaPK
        /// </summary>
        public string DeltaPK
        {
            get
            {
                return tDeltapk;
            }
            set
            {
                tDeltapk = value;
            }
        }

        public string GetVersionSize
        {
            // sizeVer is treated as kilobytes and scaled to bytes before formatting, so 5 becomes
            // 5120.
            get { return VALSAFENTreeViewControls.FileInfoService.SizeOfFile(sizeVer * 1024); }
        }
    }

    /// <summary>
    /// Объект работы с папкой
    /// </summary>
    public class Folder
    {
        /// <summary>
        /// The only row of a table built in the constructor; neither that table nor the connection
        /// is kept.
        /// </summary>
        tbl_dirlistRow row;
        _File[] files = null;

        /// <summary>
        /// Создать объект работы с папкой
        /// </summary>
        /// <param name="folderName"></param>
        public Folder(string folderName, Account account)
        {
            //Управление папкой
            tbl_dirlistDataTable datatable = new tbl_dirlistDataTable();
            OleDbConnection connection = DBManager.GetNewConnection();
            OleDbDataAdapter dAdapter = new OleDbDataAdapter(
                string.Format("select * from tbl_dirlist where tdname = '{0}' and id_account = {1}", Global.QuotedString(folderName), account.id), connection);
            if (connection.State == System.Data.ConnectionState.Closed) connection.Open();
            dAdapter.Fill(datatable);
            // With no match, a new row is added with bLiveProtected false, so Rows[0] below exists
            // in both cases.
            if (datatable.Rows.Count == 0)
            {
                row = datatable.Newtbl_dirlistRow();
                row.bLiveProtected = false;
                datatable.Rows.Add(row);
            }
            // When several rows match, only the first is used.
            row = (tbl_dirlistRow)datatable.Rows[0];

            // The name, account id and login are written onto the row even when it was loaded;
            // these edits stay in memory only.
            FolderName = folderName;
            row.id_account = (int)account.id;
            row.tuname = account.Login;
            connection.Close();
        }

        /// <summary>
        /// Файловый объект данной папки
        /// </summary>
        public _File[] Files
        {
            get { return files; }
        }



        /// <summary>
        /// Имя папки
        /// </summary>
        public string FolderName
        {
            get { return row.tdname; }
            set { row.tdname = value; }
        }

        /// <summary>
        /// Размер папки
        /// </summary>
        public string GetFolderSize
        {
            get
            {
                // A null foldersize gives an empty string rather than a formatted zero; the value
                // is passed without the *1024 that FileVersion applies.
                if (row.IsfoldersizeNull()) return string.Empty;
                return VALSAFENTreeViewControls.FileInfoService.SizeOfFile(row.foldersize);
            }
        }

        /// <summary>
        /// Добавить файл к папке
        /// </summary>
        /// <param name="File"></param>
        public void AddFile(_File File)
        {
            // Duplicates are detected by FullName, unlike Disk, which compares FileName; a
            // repeated file is ignored.
            if (files != null)
            {
                foreach (_File F in files)
                { if (F.FullName == File.FullName) return; }
            }
            files = (_File[])Global.Attach(files, File, typeof(_File));
        }
    }
}
