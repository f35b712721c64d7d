namespace DorbeVex.Client.Library.Events.FileFolder
{
    using System;

    /// <summary>
    /// Fires when we fail to backup a file.
    /// </summary>
    public class FileFailedArgs
    {
        /// <summary>
        /// No argument is validated: a null path or error and any size or date are stored exactly
        /// as given.
        /// </summary>
        private string path;
        private long size;
        private string error;
        private DateTime modifyDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileFailedArgs" /> class.
        /// </summary>
        /// <param name="path">
        /// Path to file.
        /// </param>
        /// <param name="size">
        /// File's size.
        /// </param>
        /// <param name="modifyDate">
        /// The modify date.
        /// </param>
        /// <param name="error">
        /// The error.
        /// </param>
        public FileFailedArgs(string path, long size, DateTime modifyDate, string error)
        {
            // Properties are set through their setters so the private ones still stay the single
            // write path.
            this.Path = path;
            this.Size = size;
            this.Error = error;
            this.ModifyDate = modifyDate;
        }

        /// <summary>
        /// Gets Path.
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }

            private set
            {
                this.path = value;
            }
        }

        /// <summary>
        /// Gets Size.
        /// </summary>
        public long Size
        {
            get
            {
                return this.size;
            }

            private set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// Gets or sets Error.
        /// </summary>
        public string Error
        {
            get
            {
                return this.error;
            }

            // Error is the only publicly settable value, so a handler can replace the message
            // after creation; path, size and date stay fixed.
            set
            {
                this.error = value;
            }
        }

        /// <summary>
        /// Gets ModifyDate.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                return this.modifyDate;
            }

            private set
            {
                this.modifyDate = value;
            }
        }
    }
}
