/*
 * Holds the folder path and file name that identify one file to delete.
 */
namespace VALSAFEN.Client.Core
{
    public class DeleteFileInfo
    {
       public string FolderPath { get; set; }
       public string FileName { get; set; }
    }
}
