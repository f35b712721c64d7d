/*
 * Contract for uploading a batch of data units, with an optional cloud folder path that defaults
 * to null.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.FileFolder
{
    public interface IDestination
    {
        void BatchUpload(IList<DataUnit> toupload, string cloudFolderPath = null);
    }
}
