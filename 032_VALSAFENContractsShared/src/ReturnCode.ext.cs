/*
 * Nine data-contract return codes under the contract name ReturnCode in a fixed namespace, with
 * Success as zero; names overlap ResultCode but numbers differ, so UserNotFound is 8 here and 36
 * there, and the two enums never convert by casting.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Shared {

    [DataContract(Namespace = "http://www.storagehub.example/protect/", Name = "ReturnCode")]
    public enum ReturnCode {
        [EnumMember]
        Success = 0,
        [EnumMember]
        FileNotProperlyUploaded = 1,
        [EnumMember]
        BaseLineFileAlreadyUploaded = 2,
        [EnumMember]
        BaselineRecordSpecifiedNotFound = 3,
        [EnumMember]
        StoredProcedureIsMissing = 4,
        [EnumMember]
        InsertOrUpdateFailed = 5,
        [EnumMember]
        DeadlockCondition = 6,
        [EnumMember]
        GeneralError = 7,
        [EnumMember]
        UserNotFound = 8,

    }
}
