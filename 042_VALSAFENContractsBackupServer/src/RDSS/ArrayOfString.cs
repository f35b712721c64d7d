using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    /// <summary>
    /// A type to represent a C#-style string array in our SOAP digest
    /// </summary>
    [Serializable()]
    [CollectionDataContract(Name = "ArrayOfString", Namespace = "http://www.dorbevex.com/v2webservices/", ItemName = "string")]
    public class ArrayOfString : List<string>
    {
    }
}
