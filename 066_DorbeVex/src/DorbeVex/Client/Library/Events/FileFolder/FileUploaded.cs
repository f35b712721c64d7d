using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// File is uploaded to server
    /// </summary>
    public class FileUploaded : Event<FileUploadedArgs>
    {
        /// <summary>
        /// The payload is a FileUploadedArgs describing the uploaded file.
        /// </summary>
        public FileUploaded()
        {
        }
    }
}
