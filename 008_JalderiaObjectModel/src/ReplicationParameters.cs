/*
 * Serializable holder for three integer interval settings used by replication. Their units are not
 * defined in this class.
 */
using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class ReplicationParameters
    {
        public int RequestInterval { get; set; }
        public int RequestFailureReportInterval { get; set; }
        public int ReplicationInterval { get; set; }
    }
}
