/*
 * Numbers the columns of a policy report on a long base. Each column is tagged with
 * JalderiaFieldType for its value type and, on most, a SearchFilterOperator, and code reads both
 * tags by reflection on the enum field.
 */
using System;
using Jalderia.Base;

namespace Jalderia.Common {
    public enum JalderiaPolicyReportProperty : long {
        [JalderiaFieldType(typeof(Guid))]
        Id = 0x00,

        [JalderiaFieldType(typeof(String))]
        [JalderiaReportFilterOperator(SearchFilterOperator.EndsWith)]
        Name = 0x01,

        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        Type = 0x02,

        /// <summary>
        /// BackupItems has no filter operator, and neither do Id and RuleTypes.
        /// </summary>
        [JalderiaFieldType(typeof(String[]))]
        BackupItems = 0x03,

        [JalderiaFieldType(typeof(Boolean))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        Linked = 0x04,

        [JalderiaFieldType(typeof(Boolean))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        Regular = 0x05,

        [JalderiaFieldType(typeof(Guid[]))]
        [JalderiaReportFilterOperator(SearchFilterOperator.BeginsWith)]
        Computers = 0x06,

        /// <summary>
        /// EventStatus takes JalderiaEventType values 0 to 3, not the log entry type's bit values.
        /// </summary>
        [JalderiaFieldType(typeof(JalderiaEventType))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        EventStatus = 0x07,

        /// <summary>
        /// Duration and finish time use GreaterOrEqual, while the flag and type columns use Equal.
        /// </summary>
        [JalderiaFieldType(typeof(TimeSpan))]
        [JalderiaReportFilterOperator(SearchFilterOperator.GreaterOrEqual)]
        LastDuration = 0x08,

        [JalderiaFieldType(typeof(DateTime))]
        [JalderiaReportFilterOperator(SearchFilterOperator.GreaterOrEqual)]
        LastFinishedTime = 0x09,

        [JalderiaFieldType(typeof(JalderiaPolicyRuleType[]))]
        RuleTypes = 0x0A,
    }
}
