/*
 * Turns the statistics of a finished backup into an e-mail report in two forms. One is an HTML
 * body made by filling placeholders in a resource template. The other is a SendBackupReportRequest
 * that carries that body together with raw counts and the failure and warning groups.
 * GetSendBackupReportRequest calls Body, and Body calls private static formatters, each of which
 * returns an HTML fragment for one section: the summary table, the top errors and warnings, the
 * files due for retention deletion, and the files already deleted by retention. The statistics
 * object is tested with "as" casts for IDatabaseBackupStatistics, which changes how failures are
 * counted, and for IOnlineBackupStatistics, which turns on the retention sections and counts.
 * Apart from the three values passed to the constructor, the only instance state is Subject and
 * BackupName, so set them before building the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using FileFolderRetentionPolicyTypeHelper = DorbeVex.Client.Library.Core.FileFolderPolicy.FileFolderRetentionPolicyTypeHelper;

namespace VALSAFEN.Client.Core.Engines.Reporting.Mail
{
    /// <summary>
    /// Report for one backup run; every formatter below is static and reads only the
    /// IBackupStatistics it is given, so Body can be called repeatedly and renders the same
    /// statistics each time.
    /// </summary>
    public class OnlineBackupEmailReport: Logged, IBackupEmailReport, IEmail
    {
        /// <summary>
        /// Limit passed to GetFailedFileGroups and GetWarningFileGroups, both for the request and
        /// for the HTML table, so the two use the same cap.
        /// </summary>
        private const int TopMessagesCount = 20;
        /// <summary>
        /// Number of file names shown per group in the errors/warnings table before "..." is
        /// appended.
        /// </summary>
        private const int TopFilesCount = 10;
        /// <summary>
        /// Cap on file names listed per retention table, both for files pending deletion and for
        /// files already deleted.
        /// </summary>
        private const int TopFilesToDeleteByRetention = 50;
        /// <summary>
        /// Inline HTML attribute strings are spliced verbatim into tags by
        /// BackupReportTableFormatter, so each must stay a valid attribute list, quoted with single
        /// or escaped double quotes.
        /// </summary>
        private const string ReportStatisticsFirstColumnStyle = "width='400'";
        private const string MainH3CellStyle = "style='font-weight:bold;font-size:18px;font-family:Arial,Helvetica,sans-serif;color:#AB3032; margin:0'";
        private const string MainCellStyle = "style='padding:20px 0 12px 0;margin:0'";
        private const string ThinCellStyle = "style='padding:0; margin:0;'";
        private const string TableMarginBig = " style=\"margin-top: 40px\"";
        private const string TableMarginMedium = " style=\"margin-top: 30px\"";
        private const string TableStyleDefault = "cellspacing='0' cellpadding='0' border='0'";
        private const string DetailsCellStyle = "style='border:1px solid #d6d6d6;padding:5px;color:#555;font-size:13px;font-family:Arial,Helvetica,sans-serif'";
        private const string DetailsHeaderCellStyle = "nowrap='nowrap' style='border:1px solid #d6d6d6;padding:5px;font-weight:bold;color:#555;font-size:13px;font-family:Arial,Helvetica,sans-serif'";
        private const string SubH3Style = "style='font-weight: normal;font-size:16px;font-family:Arial,Helvetica,sans-serif;color:#555;margin: 0;'";
        private const string SubCellStyle = "style='padding:2px 0 10px 0;margin:0'";
        private const string DetailsTableStyle = "cellspacing='0' cellpadding='0' border='0' width='100%' style='border-collapse:collapse;background:#f9f4f4;color:#555;font-size:13px;font-family:Arial,Helvetica,sans-serif'";
        private const string ReportTableStyle = "width='50%' cellspacing='0' cellpadding='0' border='0' style='margin:10px 0;background:#f9f4f4;border-collapse:collapse;'";
        private const string TableAlignLeftTop = "align=\"left\" valign=\"top\"";
        private const string ReportContentFieldCellStyle = "style='border:1px solid #d6d6d6;padding:5px;font-weight:bold;color:#555; font-size:13px; font-family:Arial,Helvetica,sans-serif;'";
        private const string ReportContentValueCellStyle = "nowrap='' style='border:1px solid #d6d6d6;padding:5px;color:#555; font-size:12px; font-family:Arial,Helvetica,sans-serif;'";
        private const string TopErrorsWarningsCellStyle = "style='padding:5px 0 0 0;margin:0'";
        private const string TopErrorsWarningsH3Style = "style='font-weight:bold;font-size:16px;font-family:Arial,Helvetica,sans-serif;color:#555; margin: 10px 0 16px 0'";
        private const string SubParagraphStyle = "style=\"color: #555; font-family: Arial, Helvetica, sans-serif; font-size: 13px; line-height: 16px; margin: 10px 0\"";
        private readonly string _applicationCaption;
        private readonly IBackupStatistics _statistics;
        private readonly string _username;
        /// <summary>
        /// The Unicode noncharacters U+FFFE and U+FFFF, which RemoveIllegalCharacters replaces with
        /// '?' in file names copied into the request.
        /// </summary>
        private static readonly char[] IllegalChars = new[]
                                                          {
                                                              '\uFFFE', '\uFFFF'
                                                          };

        /// <summary>
        /// Each argument goes through a Guard helper, and the value it returns is stored; none of
        /// the three can be changed afterwards.
        /// </summary>
        public OnlineBackupEmailReport(IBackupStatistics statistics, string username, string applicationCaption)
        {
            // Statistics are read lazily, so values that change between construction and Body or
            // GetSendBackupReportRequest show up in the report.
            _statistics = Guard.AgainstNull(statistics, "statistics");
            _username = Guard.AgainstNullOrEmpty(username, "username");
            _applicationCaption = Guard.AgainstNullOrEmpty(applicationCaption, "applicationCaption");
        }

        /// <summary>
        /// Copied unchanged into the request's Subject; it is not used in the HTML body.
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// Sent only as the BackupName body placeholder in the request; Body itself does not read
        /// it.
        /// </summary>
        public string BackupName { get; set; }

        /// <summary>
        /// Builds the relay request. It renders the full HTML body via Body(), adds the placeholder
        /// values, and then fills a BackupStatistics snapshot with counts and the top failure and
        /// warning groups.
        /// </summary>
        public SendBackupReportRequest GetSendBackupReportRequest()
        {            
            // Maps each file group to a FailTypeInfo that keeps the group's full FilesCount but
            // lists at most five sanitized names; a group with 12 files yields 5 names and
            // TotalCountOfMessages 12.
            Func<DorbeVex.ObraLio.Contracts.FileGroup, FailTypeInfo> selector = t => new FailTypeInfo
                                                                                              {
                                                                                                  FailType = t.Reason,
                                                                                                  TotalCountOfMessages = t.FilesCount,
                                                                                                  TopMessages = t.Files.Take(5).Select(RemoveIllegalCharacters).ToList()
                                                                                              };

            // Null for file backups; when non-null, failures are counted per database further
            // down.
            var databaseBackupStatistics = _statistics as IDatabaseBackupStatistics;

            // Body() runs here, so building the request costs a full HTML render, including the
            // retention sections.
            var mailParams = new SendBackupReportRequest
            {
                Body = Body(),
                BodyPlaceHolders = new BodyBuildParams
                    {
                        AppCaption = _applicationCaption,
                        HeaderBgColor = BuildSettings.BackupReportHeaderColor,
                        LogoUrl = RebrandingHolder.LogoUrl(),
                        MachineName = Environment.MachineName,
                        BackupName = BackupName
                    },
                IsBodyHtml = true,
                Statistics = new BackupStatistics
                    {
                        UploadedFilesCount = _statistics.UploadedFilesCount, 
                        UploadedFilesSize = _statistics.UploadedFilesSize, 
                        UploadedActualFilesSize = _statistics.UploadedFilesSizeTransferred,
                        UnchangedFilesCount = _statistics.UnchangedFilesCount, 
                        UnchangedFilesSize = _statistics.UnchangedFilesSize, 
                        TotalFilesCount = _statistics.TotalFilesCount, 
                        TotalFilesSize = _statistics.TotalFilesSize, 
                        IsCanceled = _statistics.IsBackupCanceled,
                        Error = _statistics.Exception == null ? string.Empty : _statistics.Exception.Message,
                        DateCreated = _statistics.DateCreated,
                        Fails = new List<FailTypeInfo>(),
                        Warnings = new List<FailTypeInfo>()
                    },
                Subject = Subject,
                UserName = _username
            };

            // Database runs count unavailable databases as failures, so 2 failed plus 1
            // unavailable gives FailedFilesCount 3, while FailedFilesSize covers only the failed
            // databases. BackupReportContent uses the same count formula, so the request and the
            // HTML table agree.
            if (databaseBackupStatistics != null)
            {
                mailParams.Statistics.FailedFilesCount = databaseBackupStatistics.FailedDatabaseCount + databaseBackupStatistics.UnavailableDatabasesCount;
                mailParams.Statistics.FailedFilesSize = databaseBackupStatistics.FailedDatabaseSize;
            }
            else
            {
                mailParams.Statistics.FailedFilesCount = _statistics.FailedFilesCount;
                mailParams.Statistics.FailedFilesSize = _statistics.FailedFilesSize;
            }

            // Fails and Warnings share one selector, so both are trimmed to five names per group
            // in the same way.
            mailParams.Statistics.Fails.AddRange(_statistics.GetFailedFileGroups(TopMessagesCount).Select(selector));
            mailParams.Statistics.Warnings.AddRange(_statistics.GetWarningFileGroups(TopMessagesCount).Select(selector));

            // The check keeps DumpProperties, which serializes the whole request including the
            // HTML body, from running unless debug logging is on.
            if (Log.IsDebugEnabled)
            {
                Log.Debug(mailParams.DumpProperties());
            }


            return mailParams;
        }

        /// <summary>
        /// Fills Resources.EmailReportTemplate placeholder by placeholder, then returns the
        /// finished document from GetEmail. Sections with nothing to show insert an empty string,
        /// so their placeholders disappear instead of staying in the mail.
        /// </summary>
        public string Body()
        {
            var format = new BackupEmailReportFormatter(Resources.EmailReportTemplate);

            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.TitleDate, Resources.OnlineBackupEmailReport_Body_Backup_Report_for);

            // The date is formatted in the current culture and HTML-encoded before insertion;
            // BackupReportContent formats the same date the same way.
            var reportDate = WebUtility.HtmlEncode(_statistics.DateCreated.ToString(CultureInfo.CurrentCulture));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.date, reportDate);

            // The header, notice and tagline texts are resource strings; three of them take the
            // application caption as their {0} argument through F.
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.HeaderText, Resources.OnlineBackupEmailReport_Body_HeaderText.F(_applicationCaption));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.Header2Text, Resources.OnlineBackupEmailReport_Body_Header2Text.F(_applicationCaption));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.Header2TextBold, Resources.OnlineBackupEmailReport_Body_Header2TextBold);
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.AutoGeneratedNotice, Resources.OnlineBackupEmailReport_Body_AutoGeneratedNotice.F(_applicationCaption));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.SimpleEasy, Resources.OnlineBackupEmailReport_Body_Making_backup_simple__easy_and_affordable_);
            // The same build-setting color is also sent as HeaderBgColor in the request
            // placeholders.
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.bgColor, BuildSettings.BackupReportHeaderColor);
            // BackupReportContent always produces a table, unlike the next three fragments, which
            // may be empty.
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.backupReport, BackupReportContent(_statistics, _username));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.errorList, FormatFilesTable(_statistics));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.retentionPolicy, FormatFilesToBeRemovedReport(_statistics));
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.deletedByRetentionPolicy, FormatFilesRemovedReport(_statistics));

            // The footer carries the exception message and/or the cancellation notice, and is
            // empty for a normal run.
            var footer = FormatFooter(_statistics);
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.footer, footer);

            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.AppCaption, _applicationCaption);

            // Empty when no logo URL is configured, which removes the image from the header.
            var logo = FormatLogo();
            format.ReplacePlaceholder(BackupEmailReportFormatter.Placeholders.Logo, logo);

            return format.GetEmail();
        }

        private static string RemoveIllegalCharacters(string s)
        {
            if (s.IndexOfAny(IllegalChars) > -1)
            {
                return s.Replace('\uFFFE', '?').Replace('\uFFFF', '?');
            }
            return s;
        }

        /// <summary>
        /// Pairs a file group with whether it came from the failed or the warning list, so both
        /// kinds can be rendered as rows of one table.
        /// </summary>
        private class IssuedFileGroup
        {
            public enum IssueTypes
            {
                Warning,

                Error
            }

            public DorbeVex.ObraLio.Contracts.FileGroup FileGroup { get; }

            public IssueTypes IssueType { get; }

            public IssuedFileGroup(DorbeVex.ObraLio.Contracts.FileGroup fileGroup, IssueTypes issueType)
            {
                FileGroup = fileGroup;
                IssueType = issueType;
            }
        }

        /// <summary>
        /// Returns an inline img tag followed by two non-breaking spaces, or an empty string when
        /// LogoUrl is null or empty.
        /// </summary>
        private static string FormatLogo()
        {
            string logo = RebrandingHolder.LogoUrl();

            logo = string.IsNullOrEmpty(logo) ? "" : "<img align=middle src='" + logo + "' />&nbsp;&nbsp;";
            return logo;
        }

        /// <summary>
        /// Joins two optional parts: the HTML-encoded exception message with a prefix and a
        /// trailing break, then the cancellation text. A cancelled run that also threw shows both,
        /// and a clean run gives "".
        /// </summary>
        private static string FormatFooter(IBackupStatistics backupStatistics)
        {
            string message = backupStatistics.Exception == null ? string.Empty : Resources.OnlineBackupEmailReport_Body_Following_error_has_happened_during_backup__ + WebUtility.HtmlEncode(backupStatistics.Exception.Message) + "<br/>";
            message += backupStatistics.IsBackupCanceled ? Resources.OnlineBackupEmailReport_Body_Backup_cancelled_ : string.Empty;
            return message;
        }

        /// <summary>
        /// Renders the "files were deleted" section only for online statistics that report at least
        /// one deleted file. It outputs a heading table followed by one listing per location, with
        /// Cloud always before Local.
        /// </summary>
        private static string FormatFilesRemovedReport(IBackupStatistics backupStatistics)
        {
            var result = string.Empty;
            var onlineStatistics = backupStatistics as IOnlineBackupStatistics;

            if (onlineStatistics != null)
            {
                // Each entry maps a file path (Key) to the location it was deleted from (Value).
                List<KeyValuePair<string, FileDeletedByRetentionPolicyLocation>> deletedFiles = onlineStatistics.GetDeletedFiles();

                if (deletedFiles.Count > 0)
                {
                    BackupReportTableFormatter tableFormatter = new BackupReportTableFormatter(TableStyleDefault + " " + TableMarginBig, null, null, 13);
                    tableFormatter.AddCell();
                    tableFormatter.AddCellContent(Resources.OnlineBackupEmailReport_TheFollowingFileSWereDeleted, "h3", MainH3CellStyle, true);
                    result = tableFormatter.GetString();

                    // Inverts the pairs into location to paths; for (a,Cloud), (b,Local),
                    // (c,Cloud) this gives Cloud:[a,c] and Local:[b]. A location other than Cloud
                    // or Local is grouped but never rendered.
                    var filesByLocation = deletedFiles.GroupBy(fr => fr.Value).ToDictionary(fr => fr.Key, fr => fr.Select(item => item.Key).ToList());

                    if (filesByLocation.ContainsKey(FileDeletedByRetentionPolicyLocation.Cloud))
                    {
                        result += FormatFilesRemovedTable(filesByLocation[FileDeletedByRetentionPolicyLocation.Cloud], FileDeletedByRetentionPolicyLocation.Cloud);
                    }

                    if (filesByLocation.ContainsKey(FileDeletedByRetentionPolicyLocation.Local))
                    {
                        result += FormatFilesRemovedTable(filesByLocation[FileDeletedByRetentionPolicyLocation.Local], FileDeletedByRetentionPolicyLocation.Local);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders one "will be deleted" block per distinct DaysToDeletion value, joined with line
        /// breaks. Non-online statistics or an empty list give "".
        /// </summary>
        private static string FormatFilesToBeRemovedReport(IBackupStatistics backupStatistics)
        {
            var result = string.Empty;
            var onlineStatistics = backupStatistics as IOnlineBackupStatistics;
            if (onlineStatistics != null)
            {
                List<FileRetentionPolicyInfo> filesToDelete = onlineStatistics.GetFilesToDelete();

                if (filesToDelete.Count > 0)
                {
                    // GroupBy keeps the order in which each key first appears, so days 7, 3, 7
                    // give a 7-day table with two files followed by a 3-day table with one. The
                    // query is deferred and runs inside string.Join.
                    IEnumerable<string> idOfferings = filesToDelete.GroupBy(ftbr=>ftbr.DaysToDeletion)
                        .Select(
                        group => FormatFilesToBeRemovedTable(@group.ToList(), @group.Key));

                    result = string.Join("<br/>", idOfferings);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the two-column summary table of label and value rows: account, machine, date,
        /// type, file counts, transferred size and retention exclusions.
        /// </summary>
        private static string BackupReportContent(IBackupStatistics backupStatistics, string userName)
        {
            var databaseBackupStatistics = backupStatistics as IDatabaseBackupStatistics;

            // Same failed-count rule as GetSendBackupReportRequest: database runs count failed
            // plus unavailable databases.
            var failedFilesCount = databaseBackupStatistics == null ? backupStatistics.FailedFilesCount :  databaseBackupStatistics.FailedDatabaseCount + databaseBackupStatistics.UnavailableDatabasesCount;
            // These stay 0 for non-online statistics, so the two retention rows still appear and
            // read zero.
            var filesUnderRetentionPolicyCount = 0L;
            var filesUnderRetentionPolicySize = 0L;

            {
                var onlineStatistics = backupStatistics as IOnlineBackupStatistics;
                if (onlineStatistics != null)
                {
                    filesUnderRetentionPolicyCount = onlineStatistics.FilesUnderRetentionPolicyCount;
                    filesUnderRetentionPolicySize = onlineStatistics.FilesUnderRetentionPolicySize;
                }
            }

            // The fluent chain ends on an AddRow whose cells are added by the next statement;
            // moving or removing that trailing AddRow would shift the unchanged-files cells into
            // the previous row.
            BackupReportTableFormatter formatter = new BackupReportTableFormatter(ReportTableStyle, null, ThinCellStyle, 13)
                .AddTBody()
                .AddRow()
                    .AddCellWithContent(Resources.OnlineBackupEmailReport_BackupReportContent_Account_Name, ReportContentFieldCellStyle, ReportStatisticsFirstColumnStyle)
                    .AddCellWithContent(WebUtility.HtmlEncode(userName), ReportContentValueCellStyle, "id='txtUsername'")
                .AddRow()
                    .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Machine_Name, ReportContentFieldCellStyle)
                    .AddCellWithContent(WebUtility.HtmlEncode(Environment.MachineName), ReportContentValueCellStyle)
                .AddRow()
                    .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Backup_Date, ReportContentFieldCellStyle)
                    .AddCellWithContent(WebUtility.HtmlEncode(backupStatistics.DateCreated.ToString(CultureInfo.CurrentCulture)), ReportContentValueCellStyle)
                .AddRow()
                    .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Backup_Type, ReportContentFieldCellStyle)
                    .AddCellWithContent(backupStatistics.GetBackupTypeDescription(), ReportContentValueCellStyle)
                .AddRow();
            // Continues the row opened at the end of the previous statement; numeric counts are
            // passed straight to AddCellWithContent.
            formatter.AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Files_that_were_not_changed, ReportContentFieldCellStyle)
                .AddCellWithContent(backupStatistics.UnchangedFilesCount, ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Files_that_were_backed_up, ReportContentFieldCellStyle)
                .AddCellWithContent(backupStatistics.UploadedFilesCount, ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Files_that_were_not_backed_up, ReportContentFieldCellStyle)
                .AddCellWithContent(failedFilesCount, ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Total_Number_of_files_processed, ReportContentFieldCellStyle)
                .AddCellWithContent(backupStatistics.TotalFilesCount, ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Total_Data_transferred, ReportContentFieldCellStyle)
                .AddCellWithContent(backupStatistics.UploadedFilesSizeTransferred.ToSizeString(), ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Total_number_of_files_excluded_due_to_retention_policies, ReportContentFieldCellStyle)
                .AddCellWithContent(filesUnderRetentionPolicyCount, ReportContentValueCellStyle)
                .AddRow()
                .AddCellWithParagraph(Resources.OnlineBackupEmailReport_BackupReportContent_Total_amount_of_data_excluded_due_to_retention_policies, ReportContentFieldCellStyle)
                .AddCellWithContent(filesUnderRetentionPolicySize.ToSizeString(), ReportContentValueCellStyle);

            return formatter.GetString();
        }

        /// <summary>
        /// Collects failed groups first, then warning groups, each capped by TopMessagesCount, so
        /// up to 40 rows in total with errors listed above warnings.
        /// </summary>
        private static string FormatFilesTable(IBackupStatistics statistics)
        {
            var fileGroups = new List<IssuedFileGroup>();
            fileGroups.AddRange(statistics.GetFailedFileGroups(TopMessagesCount).Select(fg => new IssuedFileGroup(fg, IssuedFileGroup.IssueTypes.Error)));
            fileGroups.AddRange(statistics.GetWarningFileGroups(TopMessagesCount).Select(fg => new IssuedFileGroup(fg, IssuedFileGroup.IssueTypes.Warning)));

            return FormatFilesTable(fileGroups);
        }

        /// <summary>
        /// Renders a heading whose count is the number of groups, not files, followed by a details
        /// table with one row per group. Returns "" when there are no groups, which drops the whole
        /// section.
        /// </summary>
        private static string FormatFilesTable(IReadOnlyCollection<IssuedFileGroup> fileGroups)
        {
            if (!fileGroups.Any())
            {
                return string.Empty;
            }

            BackupReportTableFormatter tableFormatter = new BackupReportTableFormatter(TableStyleDefault, TopErrorsWarningsCellStyle,  null, 13);
            tableFormatter.AddCell();
            tableFormatter.AddCellContent(Resources.OnlineBackupEmailReport_BackupReportContent_TopErrorsWarnings.F(fileGroups.Count), "h3", TopErrorsWarningsH3Style, true);
            // The details table has four columns, filled in this header order: type, reason, file
            // names, affected count.
            BackupReportTableFormatter detailsTableFormatter = new BackupReportTableFormatter(DetailsTableStyle, DetailsHeaderCellStyle, ThinCellStyle, 13);
            detailsTableFormatter.AddTHead()
                                 .AddCellWithParagraph(Resources.OnlineBackupEmailReport_Type_)
                                 .AddCellWithParagraph(Resources.ExceptionExtensions_FriendlyMessage_Details_)
                                 .AddCellWithParagraph(Resources.OnlineBackupEmailReport_FormatFails_File_s_)
                                 .AddCellWithParagraph(Resources.OnlineBackupEmailReport_FormatFails_Total_affected)
                                .AddTBody();

            foreach (var fileGroup in fileGroups)
            {
                // The reason and every file name are HTML-encoded; the type label comes from
                // resources as is.
                string[] files = fileGroup.FileGroup.Files;
                string reason = WebUtility.HtmlEncode(fileGroup.FileGroup.Reason);
                string type;
                switch (fileGroup.IssueType)
                {
                    case IssuedFileGroup.IssueTypes.Warning:
                        type = Resources.OnlineBackupEmailReport_FormatFails_Warning;
                        break;
                    case IssuedFileGroup.IssueTypes.Error:
                        type = Resources.OnlineBackupEmailReport_FormatFails_Error;
                        break;
                    default:
                        // Reached only if a new IssueTypes value is added without a matching label
                        // here.
                        throw new InvalidEnumArgumentException();
                }
                // Shows at most TopFilesCount names separated by breaks, and adds "..." when more
                // exist. A group with 12 files lists 10 names with "..." and shows 12 in the last
                // column.
                string topFiles = string.Join("<br/>", files.Take(TopFilesCount).Select(WebUtility.HtmlEncode));
                if (files.Count() > TopFilesCount)
                {
                    topFiles += "...<br/>";
                }

                var cellStyle = TableAlignLeftTop + " " + DetailsCellStyle;
                detailsTableFormatter.AddRow()
                                     .AddCellWithParagraph(type, cellStyle, deeperCellStyle:ThinCellStyle)
                                     .AddCellWithParagraph(reason, cellStyle, deeperCellStyle: ThinCellStyle)
                                     .AddCellWithParagraph(topFiles, cellStyle, deeperCellStyle: ThinCellStyle)
                                     .AddCellWithParagraph(files.Count(), cellStyle, deeperCellStyle: ThinCellStyle);
            }

            return tableFormatter.GetString() + detailsTableFormatter.GetString();
        }

        /// <summary>
        /// Renders a caption with the full number deleted from one location, then a one-column
        /// table of up to TopFilesToDeleteByRetention encoded paths. For 120 cloud files the
        /// caption says 120 and 50 rows are listed.
        /// </summary>
        private static string FormatFilesRemovedTable(IReadOnlyCollection<string> deletedFiles, FileDeletedByRetentionPolicyLocation location)
        {
            // When the list fits within the cap, the caller's collection is used directly;
            // otherwise the first 50 are copied into an array.
            IReadOnlyCollection<string> filesStraightAway = deletedFiles.Count <= TopFilesToDeleteByRetention ? deletedFiles : deletedFiles.Take(TopFilesToDeleteByRetention).ToArray();

            // Any location other than Cloud is labelled as the local machine.
            var location1 = location == FileDeletedByRetentionPolicyLocation.Cloud ? Resources.OnlineBackupEmailReport_Cloud : Resources.OnlineBackupEmailReport_LocalMachine;
            var deletedCaptionText = Resources.OnlineBackupEmailReport_0FileSWereDeletedFromThe1InAccordanceWithTheRetentionPolicySettingsYouHaveSelected.F(deletedFiles.Count, location1);
            var topFilesText = Resources.OnlineBackupEmailReport_Top0FileSAreListedBelow.F(filesStraightAway.Count);

            BackupReportTableFormatter tableFormatterToDelete = new BackupReportTableFormatter(TableStyleDefault, null, null, 13);
            tableFormatterToDelete.AddRow()
                .AddCellContent(deletedCaptionText, "p", SubParagraphStyle, true)
                .AddCellContent(topFilesText, "p", SubParagraphStyle, false);

            BackupReportTableFormatter detailsTableFormatter = new BackupReportTableFormatter(DetailsTableStyle, DetailsCellStyle, null, 13);
            detailsTableFormatter.AddTHead()
                                 .AddCellWithParagraph(Resources.OnlineBackupEmailReport_FullName, DetailsHeaderCellStyle, deeperCellStyle: ThinCellStyle)
                                 .AddTBody();

            foreach (var file in filesStraightAway)
            {
                detailsTableFormatter.AddRow().AddCellWithContent(WebUtility.HtmlEncode(file), DetailsCellStyle);
            }

            return tableFormatterToDelete.GetString() + detailsTableFormatter.GetString();
        }

        /// <summary>
        /// Renders one block for files sharing a DaysToDeletion value: a heading, a caption with
        /// the full count and day count, a hint, the listed count, and a two-column table of paths
        /// and policy types.
        /// </summary>
        private static string FormatFilesToBeRemovedTable(List<FileRetentionPolicyInfo> filesToDelete, int daysToDeletion)
        {
            // Sorts the passed list in place with FileRetentionPolicyInfo's date comparer before
            // truncation, so that order decides which 50 are listed. The caller passes a fresh
            // list from ToList, so the statistics' own list is not reordered.
            filesToDelete.Sort(FileRetentionPolicyInfo.GetDateComparer(true));

            // GetRange copies the first 50 entries; for 80 files the caption reports 80 and the
            // "top" line reports 50.
            List<FileRetentionPolicyInfo> filesStraightAway = filesToDelete.Count > TopFilesToDeleteByRetention ? filesToDelete.GetRange(0, TopFilesToDeleteByRetention) : filesToDelete;

            var markedForRemovalCaptionText = Resources.OnlineBackupEmailReport_0FileSWillBeDeletedFromTheCloudIn1DaysInAccordanceWithTheRetentionPolicySettingsYouHaveSelected.F(filesToDelete.Count, daysToDeletion);

            BackupReportTableFormatter tableFormatterToDelete = new BackupReportTableFormatter(TableStyleDefault + " " + TableMarginBig, null, null, 13);

            tableFormatterToDelete.AddCell()
                                    .AddCellContent(Resources.OnlineBackupEmailReport_TheFollowingFileSWillBeDeleted, "h3", MainH3CellStyle, true)
                                .AddRow()
                                    .AddCell()
                                        .AddCellContent(markedForRemovalCaptionText, "p", SubParagraphStyle, false)
                                        .AddCellContent(Resources.OnlineBackupEmailReport_IfYouDoNotWantTheseFilesToBeDeletedGoToTheBackupWizardAndEitherTurnOffTheRetentionPolicyOrIncreaseTheRetentionTime, "p", SubParagraphStyle, false)
                                        .AddCellContent(Resources.OnlineBackupEmailReport_Top0FileSAreListedBelow.F(filesStraightAway.Count), "p", SubParagraphStyle, false);

            BackupReportTableFormatter detailsTableFormatter = new BackupReportTableFormatter(DetailsTableStyle, DetailsCellStyle, ThinCellStyle, 13);
            detailsTableFormatter.AddTHead()
                                    .AddRow()
                                        .AddCellWithParagraph(Resources.OnlineBackupEmailReport_FullName, DetailsHeaderCellStyle)
                                        .AddCellWithParagraph(Resources.OnlineBackupEmailReport_RetentionPolicyType, DetailsHeaderCellStyle)
                                        .AddTBody();

            foreach (var file in filesStraightAway)
            {
                // Only the path is HTML-encoded; the policy type text comes from the localized
                // helper.
                string fullName = WebUtility.HtmlEncode(file.FullName);
                string reason = FileFolderRetentionPolicyTypeHelper.ToLocalizableString(file.PolicyType);

                detailsTableFormatter.AddRow()
                                        .AddCellWithParagraph(fullName)
                                        .AddCellWithParagraph(reason);
            }

            return tableFormatterToDelete.GetString() + detailsTableFormatter.GetString();
        }
    }
}
