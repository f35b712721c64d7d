using System;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// One backed-up file of a folder or disk with its versions, which the first commit does not
    /// hold: named by its short name, with the full client path kept for restore.
    /// </summary>
    public class _File
    {
        public string fullName;
        private readonly string name;
        private FileVersion[] versions;

        public _File(string fileName)
        {
            name = fileName;
        }

        public string FileName
        {
            get { return name; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public void AddVersion(FileVersion version)
        {
            versions = (FileVersion[])Global.Attach(versions, version, typeof(FileVersion));
        }
    }
}
