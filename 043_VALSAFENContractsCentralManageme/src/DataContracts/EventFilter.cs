/*
 * Query criteria for listing events, plus paging and sorting. Most criteria come as a bool flag
 * with a value, because enum, DateTime and bool values always hold something: an unset
 * IndicatorFilterValue is Ok, 0. The flag says whether the paired value applies.
 * CompanyEntityIdFilter marks absence with null instead, and OrIndicatorsFilterValue has no flag
 * of its own.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts{[DataContract]
    public class EventFilter
    {
        [DataMember]
        public int? CompanyEntityIdFilter { get; set; }

        [DataMember]
        public int PageIndex { get; set; }
        [DataMember]
        public int PageSize { get; set; }
        [DataMember]
        public string SortExpression { get; set; }

        [DataMember]
        public bool IndicatorFilterDefined { get; set; }
        [DataMember]
        public EventIndicator IndicatorFilterValue { get; set; }

        /// <summary>
        /// Carries a set of indicators with no Defined flag, so null or an empty array is the only
        /// way to leave it out.
        /// </summary>
        [DataMember]
        public EventIndicator[] OrIndicatorsFilterValue { get; set; }

        [DataMember]
        public bool StatusFilterDefined { get; set; }
        [DataMember]
        public MonitorEventStatus StatusFilterValue { get; set; }

        [DataMember]
        public bool EventTypeFilterDefined { get; set; }
        [DataMember]
        public HistoryEventType EventTypeFilterValue { get; set; }

        [DataMember]
        public bool EventBackupTypeFilterDefined { get; set; }
        [DataMember]
        public EventBackupType EventBackupTypeFilterValue { get; set; }

        [DataMember]
        public bool ProductNameFilterDefined { get; set; }
        [DataMember]
        public string ProductNameFilterValue { get; set; }

        [DataMember]
        public bool AccountNameFilterDefined { get; set; }
        [DataMember]
        public string AccountNameFilterValue { get; set; }

        /// <summary>
        /// This flag is named for absence, unlike its neighbours. Because it is optional, an
        /// omitted flag reads as false and the paired value as BackupAccount, 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool AccountTypeFilterIsNotDefined { get; set; }
        [DataMember(IsRequired = false)]
        public AccountType AccountTypeFilterValue { get; set; }

        [DataMember]
        public bool SystemNameFilterDefined { get; set; }
        [DataMember]
        public string SystemNameFilterValue { get; set; }

        /// <summary>
        /// Both job name members are optional, so a sender that omits them deserializes with the
        /// flag false and the value null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool JobNameFilterDefined { get; set; }
        [DataMember(IsRequired = false)]
        public string JobNameFilterValue { get; set; }

        /// <summary>
        /// The two date bounds are separate pairs, so either end of the range can be left open by
        /// clearing just its flag.
        /// </summary>
        [DataMember]
        public bool FromDateFilterDefined { get; set; }
        [DataMember]
        public DateTime FromDateFilterValue { get; set; }

        [DataMember]
        public bool ToDateFilterDefined { get; set; }
        [DataMember]
        public DateTime ToDateFilterValue { get; set; }

        [DataMember]
        public bool IsFileLevelErrorDetailsRequired { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsMuted { get; set; }

        [DataMember]
        public bool IsAnomalyDetectionDetailsRequired { get; set; }
    }
}
