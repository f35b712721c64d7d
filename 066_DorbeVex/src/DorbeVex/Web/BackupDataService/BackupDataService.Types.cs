#pragma warning disable 1591

// The data types of the BackupDataService proxy that no contract part holds, in the form wsdl.exe
// gives them; ResultCode, FileInfo, FolderInfo, FileVersion, SystemInfo, SortField and SortDirection
// come from 032/042.
namespace DorbeVex.Web.BackupDataService {
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4016")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="dorbevex.com")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="dorbevex.com", IsNullable=false)]
    public class AuthHeader : System.Web.Services.Protocols.SoapHeader {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="dorbevex.com")]
    public class FileList {
    }
}

#pragma warning restore 1591
