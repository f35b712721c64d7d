/*
 * Describes rebranding in three parts. RebrandingProduct names two product kinds. IRebranding
 * supplies branded images, the product name, the report sender address, several URLs and the
 * desktop icon path. RebrandingTags holds the string keys for branded values, with a nested class
 * for keys specific to ServerSave. The tags are plain string constants, so any code that looks up
 * branded values must match these exact strings.
 */
using System.Drawing;

namespace DorbeVex.Common.Rebrand
{
    public enum RebrandingProduct
    {
        PC,
        ServerSave
    }

    public interface IRebranding
    {
        Image Logo();
        Image SuccessFooter();
        Image FailedFooter();
        Image HomePageBanner();
        string EmailReportsSender();
        string ProductName();
        string UpgradeUrl();
        string MyAccountUrl();
        string DesktopIconPath();
        string ContactUrl();
        string LogoUrl();
        string OnlineBackupManagerUrl();
    }

    public static class RebrandingTags
    {
        public const string ProductName = "ProductName";
        public const string ProductSiteUrl = "ProductSiteUrl";
        public const string ContactUrl = "ContactUrl";
        public const string UpgradeUrl = "UpgradeUrl";
        public const string WebportalUrl = "WebportalUrl";
        public const string MyAccountUrl = "MyAccountUrl";
        public const string KnowledgeBaseUrl = "KnowledgeBaseUrl";
        public const string SubmitTicketUrl = "SubmitTicketUrl";
        public const string LiveChatUrl = "LiveChatUrl";
        /// <summary>
        /// The key string differs from the constant's name, so stored values are matched on
        /// BackupReportsFromEmailAddress, not on EmailReportsFromAddress.
        /// </summary>
        public const string EmailReportsFromAddress = "BackupReportsFromEmailAddress";
        public const string IsVALSAFENDirect = "IsVALSAFENDirect";
        public const string ServerSave = "ServerSave";

        public static class ServerSaveTags
        {
            public const string WorkstationBackupUrl = "WorkstationBackupUrl";
            public const string StorageCraftUrl = "StorageCraftUrl";
            public const string ExchangeGranularRecoveryUrl = "ExchangeGranularRecoveryUrl";
            public const string OnlineBackupManagerUrl = "OnlineBackupManagerUrl";
            public const string OnlineBackupManagerVersion = "OnlineBackupManagerVersion";
        }
    }
}
