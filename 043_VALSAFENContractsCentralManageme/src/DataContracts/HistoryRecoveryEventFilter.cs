/*
 * Paging, sorting and filtering options for recovery events; each filter pairs a Defined flag with
 * its value.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryRecoveryEventFilter
    {
        /// <summary>
        /// PageIndex and PageSize are plain ints with no range checks here, so zero or negative
        /// values pass through as given.
        /// </summary>
        [DataMember]
        public int PageIndex { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        /// <summary>
        /// Sorting expression e.g. "FieldName ASC", "FieldName DESC"
        /// </summary>
        [DataMember]
        public string SortExpression { get; set; }

        [DataMember]
        public bool AccountNameFilterDefined { get; set; }
        [DataMember]
        public string AccountNameFilterValue { get; set; }

        [DataMember]
        public bool SystemNameFilterDefined { get; set; }
        [DataMember]
        public string SystemNameFilterValue { get; set; }

        /// <summary>
        /// The date values are non-nullable DateTime, so they always carry a value,
        /// DateTime.MinValue when unset; the Defined flag is the separate marker sent beside each
        /// one.
        /// </summary>
        [DataMember]
        public bool FromDateFilterDefined { get; set; }
        [DataMember]
        public DateTime FromDateFilterValue { get; set; }

        [DataMember]
        public bool ToDateFilterDefined { get; set; }
        [DataMember]
        public DateTime ToDateFilterValue { get; set; }
    }
}
