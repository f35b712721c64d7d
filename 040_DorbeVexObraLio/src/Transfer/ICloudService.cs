#region Using directives

using System.Collections.Generic;
using VALSAFEN.Contracts.BackupServer.RDSS;

#endregion

namespace DorbeVex.ObraLio.Transfer
{
    
    /// <summary>
    /// Abstracts the way interaction with the CloudArchive cloud 
    /// > Obtains upload path from barracudadrive
    /// > Creates protect agreements on the server
    /// > Removes file on barracudadrive
    /// </summary>
    
    public interface ICloudService
    {
        
        /// <summary>
        /// Sends a protection agreement to the server, if the file is already uploaded determines
        /// what byte ranges need to be updated...
        /// </summary>

        IList<ProtectFileInfoResult> Protect( IEnumerable< ProtectFileInfo > files );

        /// <summary>
        /// Sends a protection agreement to the server, in this case the hashes are already supplied
        /// </summary>

        IList<ProtectByHashFileInfoResult> ProtectByHash( IEnumerable< ProtectByHashFileInfo > infos );

        /// <summary>
        /// Returns the upload path where the file can be uploaded
        /// </summary>
        /// <param name="size">the file size</param>

        string GetUploadPath( long size );

        /// <summary>
        /// Deletes the package file on the FMS - BarracudaDrive side
        /// </summary>

        void DeleteFile( string filePath );


        /// <summary>
        /// Extract the package contents and sets them for the protection process for FMS - BarracudaDrive
        /// </summary>

        void ExtractFile( string filePath, long fileSize );
    }
}
