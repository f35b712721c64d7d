namespace DorbeVex.Library.WSProtect {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/protect/")]
[System.Serializable()]
public enum ReturnCode {
    
    /// <remarks/>
    Success,
    
    /// <remarks/>
    FileNotProperlyUploaded,
    
    /// <remarks/>
    BaseLineFileAlreadyUploaded,
    
    /// <remarks/>
    BaselineRecordSpecifiedNotFound,
    
    /// <remarks/>
    StoredProcedureIsMissing,
    
    /// <remarks/>
    InsertOrUpdateFailed,
    
    /// <remarks/>
    DeadlockCondition,
    
    /// <remarks/>
    GeneralError,

    /// <remarks/>
    UserNotFound,
}
}
