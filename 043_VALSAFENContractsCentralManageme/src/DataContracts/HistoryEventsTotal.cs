/*
 * Upload totals for one period: the period date, the number of uploaded files and their combined
 * size, both as 64-bit values.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryEventsTotal
    {
        [DataMember]
        public DateTime PeriodDate { get; set; }
        [DataMember]
        public long UploadedFilesCount { get; set; }
        [DataMember]
        public long UploadedFilesSize { get; set; }
    }
}
