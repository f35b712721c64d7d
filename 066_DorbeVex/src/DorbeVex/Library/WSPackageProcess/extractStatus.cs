namespace DorbeVex.Library.WSPackageProcess {

/// <remarks/>
[System.Serializable()]
[System.Xml.Serialization.XmlType(Namespace="http://www.vendor.example/backup/v2ws/")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
public enum extractStatus {
    
    /// <remarks/>
    Success,
    
    /// <remarks/>
    AuthFailed,
    
    /// <remarks/>
    PackageNotFoundError,
    
    /// <remarks/>
    PackageSizeError,
    
    /// <remarks/>
    UnzipPackageError,
    
    /// <remarks/>
    DbNotFoundError,
    
    /// <remarks/>
    MetadataReadError,
    
    /// <remarks/>
    ExtractedFileError,
    
    /// <remarks/>
    UndefinedError,
}

    /// <remarks/>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace="http://www.vendor.example/backup/v2ws/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    public enum compressDb {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        AuthFailed,
        
        /// <remarks/>
        DbNotFoundError,
        
        /// <remarks/>
        CompressionError,
        
        /// <remarks/>
        UndefinedError,
    }

    /// <remarks/>
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace="http://www.vendor.example/backup/v2ws/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
    public enum protectStatus {
        Success,
        AuthFailed,
        DbNotFoundError,
        MetadataReadError,
        ProtectFileError,
        MetadataWriteError,
        UndefinedError,
    }
}
