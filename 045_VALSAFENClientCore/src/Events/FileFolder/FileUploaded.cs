/*
 * Defines the bus event for an uploaded file and its read-only payload: path, size, modification
 * date, an uploaded count and an optional IsNew flag, all fixed through the constructor.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileUploaded : Event<FileUploadedArgs>
    {
    }

    public class FileUploadedArgs
    {
        /// <summary>
        /// Null when the caller passed no isNew, which subscribers can tell apart from an explicit
        /// false.
        /// </summary>
        private readonly bool? _isNew;
        private readonly DateTime _modifyDate;
        private readonly string _path;
        private readonly long _size;
        private readonly long _uploaded;

        public FileUploadedArgs(string path, long size, DateTime modifyDate, long uploaded, bool? isNew = null)
        {
            _path = path;
            _size = size;
            _modifyDate = modifyDate;
            _uploaded = uploaded;
            _isNew = isNew;
        }

        public bool? IsNew => _isNew;

        public string Path
        {
            get { return _path; }
        }

        public long Size
        {
            get { return _size; }
        }

        public DateTime ModifyDate
        {
            get { return _modifyDate; }
        }

        public long Uploaded
        {
            get { return _uploaded; }
        }
    }
}
