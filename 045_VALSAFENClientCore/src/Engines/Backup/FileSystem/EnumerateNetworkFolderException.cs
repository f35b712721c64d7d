using System;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    /// <summary>
    /// A network folder could not be listed (the share is gone or refuses access); callers count
    /// its size as nothing.
    /// </summary>
    [Serializable]
    public class EnumerateNetworkFolderException : VALSAFENException
    {
    }
}
