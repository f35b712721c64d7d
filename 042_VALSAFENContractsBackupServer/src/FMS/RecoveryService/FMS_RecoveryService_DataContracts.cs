/*
 * Holds plain data objects for file and folder recovery requests and for sharing backed-up items.
 * The sharing request types carry the caller's user name, token and IP. They name the item: a file
 * by its details, list and delta ids, or a folder by system name and path. They also carry an
 * email template code with key and value parameters, and a CreateShareParams holding the share
 * details. RecoveryRequestInfo and SharingRequestInfo report the state back. Without DataContract
 * attributes, XmlSerializer writes public properties by their names, so renaming a property
 * changes the XML.
 */
using System;
using System.Xml.Serialization;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.RecoveryService {
    #region Data Object Classes
    /// <summary>
    /// This is embedded in both SharingFileRequestParams and SharingFolderRequestParams to describe
    /// the share being created.
    /// </summary>
    public class CreateShareParams 
    {
        public string ShareName {get; set;}

        public string ShareeName {get; set;}

        /// <summary>
        /// ShareeEmails is a single string here, while ShareInfo holds one ShareeEmail.
        /// </summary>
        public string ShareeEmails {get; set;}
        public string ShareeUserName {get; set;}
        public string Message {get; set;}
    }

    [Serializable]
    public class EmailParameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// Holds the status fields shared by both recovery request kinds. DatePerformed and FileSize
    /// are nullable, so they can stay unset until there is a value.
    /// </summary>
    [Serializable]
    public class RecoveryRequestInfo
    {
        public string RecoveryRequestId { get; set; }
        public DateTime DateAdded { get; set; }
        public RecoveryRequestStatus Status { get; set; }
        public string FileUrl { get; set; }
        public DateTime? DatePerformed { get; set; }
        public long? FileSize { get; set; }
    }

    /// <summary>
    /// Adds the ids that identify the recovered file version and its backup date.
    /// </summary>
    [Serializable]
    public class FileRecoveryRequestInfo : RecoveryRequestInfo
    {
        public long FileID { get; set; }
        public long FileDetailsId { get; set; }
        public long FileListId { get; set; }
        public long DeltaId { get; set; }
        public DateTime BackupDate { get; set; }        
    }

    /// <summary>
    /// Identifies a folder recovery by system name and path instead of file ids.
    /// </summary>
    [Serializable]
    public class FolderRecoveryRequestInfo : RecoveryRequestInfo
    {
        public string SystemName { get; set; }
        public string Path { get; set; }
    }

    [Serializable]
    public class ShareInfo
    {
        /// <summary>
        /// The default ShareeType is NonVALSAFENSharee. XmlSerializer runs this constructor, so a
        /// document without a ShareeType element keeps this value.
        /// </summary>
        public ShareInfo() { this.ShareeType = ShareeType.NonVALSAFENSharee; }

        public int ShareID { get; set; }
        public ShareType ShareType { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public DateTime ShareDate { get; set; }
        public string ShareeEmail { get; set; }
        public string ShareeName { get; set; }
        public ShareeType ShareeType { get; set; }
        public string Message { get; set; }
        public string ShareName { get; set; }
        public string SystemName { get; set; }
        public long FileSize { get; set; }
        public long FileID { get; set; }
        public long FileVersionID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// XmlIgnore keeps RecoveredFileName out of the XML, so it exists only in memory and is
        /// lost on an XML round trip.
        /// </summary>
        [XmlIgnore]
        public string RecoveredFileName { get; set; }
    }

    [Serializable]
    public class SharingFileRequestParams
    {
        public string UserName { get; set; }
        public string AuthToken { get; set; }
        public string ClientIp { get; set; }

        /// <summary>
        /// These three ids match the ones on FileRecoveryRequestInfo. The folder variant identifies
        /// its target by SystemName and Path instead.
        /// </summary>
        public long FileDetailsID { get; set; }
        public long FileListID { get; set; }
        public long DeltaID { get; set; }

        public string EmailTemplateCode { get; set; }        
        public string PublicViewerUrl { get; set; }
        public CreateShareParams CreateShareParams { get; set; }
        /// <summary>
        /// EmaiParameters is the XML element name as spelled, so renaming it changes the format. It
        /// holds the key and value pairs for the email template.
        /// </summary>
        public EmailParameter[] EmaiParameters { get; set; }
    }

    [Serializable]
    public class SharingFolderRequestParams
    {
        public string UserName { get; set; }
        public string AuthToken { get; set; }
        public string ClientIp { get; set; }

        public string SystemName { get; set; }
        public string Path { get; set; }

        public string EmailTemplateCode { get; set; }        
        public string PublicViewerUrl { get; set; }
        public CreateShareParams CreateShareParams { get; set; }
        public EmailParameter[] EmaiParameters { get; set; }        
    }

    /// <summary>
    /// Combines a recovery request's id, date and status with the share details in one flat object.
    /// </summary>
    [Serializable]
    public class SharingRequestInfo
    {
        public string RecoveryRequestId { get; set; }
        public DateTime DateAdded { get; set; }
        public RecoveryRequestStatus Status { get; set; }
        public int ShareID { get; set; }
        public ShareType ShareType { get; set; }
        public string Path { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string ShareeEmail { get; set; }        
        public string ShareName { get; set; }
        public string SystemName { get; set; }
    }
    #endregion
}
