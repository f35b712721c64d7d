/*
 * Pairs a folder name with a size where -1 marks a size not yet known; Size throws
 * NullReferenceException in that case, so check SizeIsNull first. A default(FolderSize) holds 0,
 * not -1, so it reports a known size of zero.
 */
using System;

namespace DorbeVex.Client.Library.Repositories
{
    public struct FolderSize
    {
        private const long SIZENULL = -1;
        private readonly string _folderName;
        private readonly long _size;

        public FolderSize(string folderName, long size)
        {
            _folderName = folderName;
            _size = size;
        }

        public FolderSize(string folderName)
        {
            _folderName = folderName;
            _size = -1;
        }

        public string FolderName
        {
            get { return _folderName; }
        }

        public long Size
        {
            get
            {
                if (_size == -1)
                    throw new NullReferenceException();
                return _size;
            }
        }

        public bool SizeIsNull
        {
            get { return _size == -1; }
        }

    }
}
