/*
 * Report metadata expressed as enums: report kinds, the fields each report exposes, schedule
 * periods, output file formats and the policy types that reports cover. Attributes link them: each
 * report kind names its field enum through JalderiaFieldType and has a display name, and each
 * field names its data type and, for some fields, a filter operator. JalderiaScheduleRule bundles
 * a period with times, exclusions and repetition settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalderia.Base;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaReportType: long
    {
        /// <summary>
        /// Report kinds skip 6, and Unknown carries neither a field enum nor a display name.
        /// </summary>
        Unknown = 0,

        [JalderiaFieldType(typeof(JalderiaDirectoryReportProperty))]
        [JalderiaPropertyName("Directory")]
        Directory   = 1,

        [JalderiaPropertyName("Physical machines")]
        [JalderiaFieldType(typeof(JalderiaComputerReportProperty))]  
        Computer    = 2,

        [JalderiaPropertyName("Policies")]
        [JalderiaFieldType(typeof(JalderiaPolicyReportProperty))]
        Policy      = 3,

        [JalderiaPropertyName("Backup storage statistics")]
        [JalderiaFieldType(typeof(JalderiaStorageReportProperty))]
        Storage     = 4,

        [JalderiaFieldType(typeof(JalderiaEsxVmReportProperty))]
        [JalderiaPropertyName("Virtual machines")]
        EsxVm       = 5,

        [JalderiaPropertyName("Tasks")]
        [JalderiaFieldType(typeof(JalderiaTaskReportProperty))]
        Task        = 7,


    }


    /// <summary>
    /// Fields take implicit values 0 to 10 and mirror the members of JalderiaStorageStatistics in
    /// Storages.cs, plus Id, Name, Address and MediumType. Only Name and MediumType declare a
    /// filter operator.
    /// </summary>
    public enum JalderiaStorageReportProperty : long
    {
        [JalderiaFieldType(typeof(Guid))]
        Id,
        [JalderiaReportFilterOperator(SearchFilterOperator.Contain)]
        [JalderiaFieldType(typeof(string))]
        Name,
        [JalderiaFieldType(typeof(string))]
        Address,
        [JalderiaFieldType(typeof(JalderiaStorageMediumType))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        MediumType,
        [JalderiaFieldType(typeof(long))]
        FreeSpace,
        [JalderiaFieldType(typeof(long))]
        TotalSpace,
        [JalderiaFieldType(typeof(long))]
        DataSize,
        [JalderiaFieldType(typeof(int))]
        CatalogCount,
        [JalderiaFieldType(typeof(int))]
        SessionCount,
        [JalderiaFieldType(typeof(Dictionary<string, long>))]
        SessionCountByCatalog,
        [JalderiaFieldType(typeof(Dictionary<string, long>))]
        DataSizeByCatalog,
    }


    /// <summary>
    /// Implicit values 0 to 5. Every field declares a filter operator: the two times use Equal, and
    /// the string fields, Duration included, use Contain.
    /// </summary>
    public enum JalderiaTaskReportProperty : long
    {
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        [JalderiaFieldType(typeof(DateTime))]
        StartTime,
        [JalderiaFieldType(typeof(DateTime))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Equal)]
        FinishTime,
        [JalderiaReportFilterOperator(SearchFilterOperator.Contain)]
        [JalderiaFieldType(typeof(string))]
        Duration,
        [JalderiaReportFilterOperator(SearchFilterOperator.Contain)]
        [JalderiaFieldType(typeof(string))]
        OperationType,
        [JalderiaReportFilterOperator(SearchFilterOperator.Contain)]
        [JalderiaFieldType(typeof(string))]
        Status,
        [JalderiaFieldType(typeof(string))]
        [JalderiaReportFilterOperator(SearchFilterOperator.Contain)]
        Results,
    }


    [Serializable]
    public enum JalderiaSchedulePeriod : int 
    {
            /// <summary>
            /// Implicit numbering gives Minute 1 through Once 6, and the aliases below reuse those
            /// numbers.
            /// </summary>
            Custom = 0,
            Minute,
            Hour,
            Day,
            Week,
            Month,
            Once,
            Minutely = Minute,
            Hourly = Hour,
            Daily = Day,
            Weekly = Week,
            Monthly = Month,
            MINUTLY = Minute,
        /// <summary>
        /// The explicit 7 is needed: an implicit member after MINUTLY would take Minute + 1 = 2 and
        /// collide with Hour.
        /// </summary>
        MonthlyByPeriodSpecifiedDate = 7,
    };

    /// <summary>
    /// Backup schedulle rule
    /// </summary>
    [Serializable]
    public struct JalderiaScheduleRule
    {
        /// <summary>
        /// A default rule has period Custom (0), null arrays and DateTime.MinValue times.
        /// </summary>
        public JalderiaSchedulePeriod period;
        public TimeSpan[] times;
        public Object[] parameters;
        public DateTime startTime;
        public DateTime expirationTime;
        public DateTime[] datesExcluded;
        public DayOfWeek[] weekDaysExcluded;
        public uint[] minutesExcluded;
        public uint[] hoursExcluded;
        public uint[] monthsExcluded;
        public TimeSpan repetitiveSpan;
        public TimeSpan duration;
        public uint recurEvery;
        public JalderiaFloatingDate[] floatingDates;
    };


    [Serializable]
    public enum JalderiaReportFileFormat
    {
        /// <summary>
        /// Implicit values run from Xml 0 to Xls 3, and only Html is marked true by the
        /// accessibility attribute.
        /// </summary>
        [Description("XML")]
        [JalderiaReportFileFormatAccessibility(false)]
        Xml,
        [Description("HTML")]
        [JalderiaReportFileFormatAccessibility(true)]
        Html,
        [Description("PDF")]
        [JalderiaReportFileFormatAccessibility(false)]
        Pdf,
        [Description("XLS")]
        [JalderiaReportFileFormatAccessibility(false)]
        Xls
    };


    
    [Serializable]
    	public struct JalderiaReportStorageRule
	{
		public Guid storageId;
	};


    /// <summary>
    /// Each value matches the JalderiaPolicyType member of the same name, e.g. Backup = 3; keep
    /// them aligned.
    /// </summary>
    [Serializable]
    public enum JalderiaReportSupportedPoliciesType: Int64
    {
        /// <summary>
        /// Each member names JalderiaPolicyType as its field type, so a value casts across
        /// directly: (JalderiaPolicyType)(long)JalderiaReportSupportedPoliciesType.Archiving yields
        /// JalderiaPolicyType.Archiving (0xf).
        /// </summary>
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        Installation = 2,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        Backup = 3,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        Recovery = 4,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        Maintenance = 5,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        PartitionAlignment = 8,
        /// <summary>
        /// This member is kept although JalderiaPolicyType.VmPartitionAlignment is marked obsolete,
        /// so both enums still map 0xd.
        /// </summary>
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        VmPartitionAlignment = 0xd,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        Archiving = 0xf,
        [JalderiaFieldType(typeof(JalderiaPolicyType))]
        StorageRebuild = 0x1c
    }
}
