/*
 * Records one stored version of a node: file id, optional delta id, timestamp and size. The string
 * constructor strips prefix characters, requires both ids to parse as longs and throws
 * ArgumentException otherwise. A delta id of zero or less is kept as -1, meaning no delta.
 * Equality compares timestamp and node path only.
 */
using System;
using System.Threading;
using DorbeVex.Common;

namespace DorbeVex.Library.Core
{
    public class NodeVersion 
    {
        private readonly Node node;
        private readonly long fileId;
        /// <summary>
        /// -1 marks a version with no delta; both constructors change it only for a delta id above
        /// zero.
        /// </summary>
        private readonly long deltaId = -1;
        private readonly DateTime dateTime;
        private readonly ulong size;        

        public NodeVersion(Node node, string fileId, string deltaId, DateTime dateTime, ulong size)
        {
            Guard.AgainstNull(node, "node");
            Guard.Against(size < 0).With<ArgumentException>("size can't be negative");

            long temp;
            // TrimStart removes any leading characters from the set F, D, L, I, S, T rather than
            // the exact prefix, so "FDLIST42" and "FD42" both give 42.
            Guard.Against(!long.TryParse(fileId.TrimStart("FDLIST".ToCharArray()), out temp)).With<ArgumentException>("FileID string should start with FDLIST prefix");
            Guard.Against(!long.TryParse(deltaId.TrimStart("DELT".ToCharArray()), out temp)).With<ArgumentException>("DeltaID string should start with DELT prefix");

            this.node = node;
            this.fileId = Convert.ToInt64(fileId.TrimStart("FDLIST".ToCharArray()));
            this.dateTime = dateTime;
            this.size = size;

            long delta;
            if (long.TryParse(deltaId.TrimStart("DELT".ToCharArray()), out delta)) {
                if (delta > 0) this.deltaId = delta;
            }
        }

        public NodeVersion(Node node, long fileId, long deltaId, DateTime dateTime, ulong size)
        {
            Guard.AgainstNull(node, "node");
            Guard.Against(size < 0).With<ArgumentException>("size can't be negative");

            this.node = node;
            this.fileId = fileId;
            this.dateTime = dateTime;
            this.size = size;

            if (deltaId > 0) this.deltaId = deltaId;
        }
        
        /// <summary>
        /// A zero size is shown as the fixed text "&lt; 1.00 Kb".
        /// </summary>
        public string SizeString()
        {
            if (size == 0)
            {
                return "< 1.00 Kb";
            }
            
            return size.ToSizeString();
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", dateTime.ToString(Thread.CurrentThread.CurrentUICulture), SizeString());
        }

        public Node Node { get { return node; } }

        public long FileID { get { return fileId; } }

        public long DeltaID { get { return deltaId; } }
        
        public string FDLIST_FileID_DeltaID 
        {
            get 
            {
                // File 42 with delta 7 gives "FDLIST42?DELT7"; with no delta it gives
                // "FDLIST42?-1".
                var del = deltaId > -1 ? string.Format("DELT{0}", deltaId) : deltaId.ToString();
                return string.Format("FDLIST{0}?{1}", FileID, del);
            }
        }

        public string FDLIST_FileID
        {
            get
            {
                return string.Format("FDLIST{0}", FileID);
            }
        }

        public DateTime DateTime { get { return dateTime; } }

        public ulong Size { get { return size; } }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            NodeVersion other = obj as NodeVersion;

            if (other == null)
            {
                return false;
            }

            // Ids and size are ignored: two versions with the same time and node path are equal.
            return (dateTime == other.dateTime && node.Path == other.node.Path);
        }
    }
}
