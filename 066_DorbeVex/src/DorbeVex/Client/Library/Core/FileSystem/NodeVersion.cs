/*
 * Holds one stored version of a node: its owning node, a numeric file ID, an optional delta ID, a
 * timestamp and a byte size. The constructor parses both IDs from prefixed strings, and the
 * properties rebuild the prefixed forms. Equality and hashing use the two IDs, the timestamp and
 * the size, but not the node.
 */
using System; 
using DorbeVex.Common;
using DorbeVex.Library.Core;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Client.Library.Core.FileSystem
{
    public class NodeVersion
    {
        /// <summary>
        /// The node must not be null, and both ID strings must parse to a long once their leading
        /// prefix characters are trimmed, or an ArgumentException is thrown.
        /// </summary>
        public NodeVersion(Node node, string fileId, string deltaId, DateTime dateTime, ulong size)
        {
            Guard.AgainstNull(node, "node");
           
            Guard.Against(size < 0).With<ArgumentException>("size can't be negative");  //size is unsigned, shouldn't be negative 
            long longFileId;
            Guard.Against(!long.TryParse(fileId.TrimStart("FDLIST".ToCharArray()), out longFileId)).With<ArgumentException>("FileID string should start with FDLIST prefix");
            long longDeltaID;
            Guard.Against(!long.TryParse(deltaId.TrimStart("DELT".ToCharArray()), out longDeltaID)).With<ArgumentException>("DeltaID string should start with DELT prefix");
            
            this.node = node;
            this.fileId = longFileId;
            this.dateTime = dateTime;
            this.size = size;
            // A delta ID of 0 or below leaves the field at its default of -1, so -1 is how a
            // version without a delta is stored.
            if (longDeltaID > 0)
            {
                this.deltaId = longDeltaID;
            }
        }

        public string SizeString()
        {
            // A size of 0 shows as "< 1.00 KB", and any other size is cast to long for the size
            // text.
            return size == 0 ? "< 1.00 KB" : ((long)size).ToSizeString();
        }

        public override string ToString()
        {
            // Formats as the date in the current UI culture, then a comma and the size text.
            return string.Format("{0}, {1}", dateTime.ToString(System.Threading.Thread.CurrentThread.CurrentUICulture), SizeString());
        }

        private readonly Node node;

        public Node Node
        {
            get { return node; }
        }

        private readonly long fileId;

        public long FileID
        {
            get { return fileId; }
        }

        private readonly long deltaId = -1;

        public long DeltaID
        {
            get {  return deltaId; }
        }

        public string FDLIST_FileID_DeltaID
        {
            get
            {
                // For fileId 12 and deltaId 5 this gives "FDLIST12?DELT5"; with no delta (-1) it
                // gives "FDLIST12?-1".
                var deltaPart = deltaId > -1 ? string.Format("DELT{0}", deltaId) : deltaId.ToString();

                return string.Format("FDLIST{0}?{1}", FileID, deltaPart);
            }
        }

        public string FDLIST_FileID
        {
            get
            {
                return string.Format("FDLIST{0}", FileID);
            }
        }

        private readonly DateTime dateTime;

        public DateTime DateTime
        {
            get { return dateTime; }
        }

        private readonly ulong size;

        public ulong Size
        {
            get { return size; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a derived class never equals a
            // NodeVersion.
            if (obj.GetType() != typeof (NodeVersion)) return false;
            return Equals((NodeVersion) obj);
        }

        public bool Equals(NodeVersion other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.fileId == fileId && other.deltaId == deltaId && other.dateTime.Equals(dateTime) && other.size == size;
        }

        /// <summary>
        /// Hashes the same four fields that Equals compares, so equal versions hash alike; the node
        /// is left out of both.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = fileId.GetHashCode();
                result = (result*397) ^ deltaId.GetHashCode();
                result = (result*397) ^ dateTime.GetHashCode();
                result = (result*397) ^ size.GetHashCode();
                return result;
            }
        }
    }
}
