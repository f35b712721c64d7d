/*
 * Holds one stored version of a file, identified by a file ID and a delta ID, together with its
 * timestamp and size. Versions compare by value over those four fields. A numeric form of the file
 * ID is derived once in the constructor.
 */
using System;
using System.Globalization;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public sealed class DataUnitVersion
    {
        const string Fdlist = "FDLIST";

        public string FileID { get; }
        public string DeltaID { get; }
        public long FileIdNum { get; }
        public string FileIDAndDeltaID => FileID + "?" + DeltaID;
        public DateTime DateTime { get; }
        public long Size { get; }
        /// <summary>
        /// A DeltaID of "-1" marks a full version, and any other value marks a delta.
        /// </summary>
        public bool IsDelta => DeltaID != "-1";

        public DataUnitVersion(string fileId, string deltaId, DateTime dateTime, long size)
        {
            FileID = Guard.AgainstNullOrEmpty(fileId, nameof(fileId));
            DeltaID = Guard.AgainstNullOrEmpty(deltaId, nameof(deltaId));
            DateTime = dateTime;
            Size = size;

            // The prefix is stripped only from the local parameter, so FileID keeps it.
            // "FDLIST123" gives FileIdNum 123, while an ID that does not parse, such as "abc",
            // leaves FileIdNum at 0.
            if (fileId.StartsWith(Fdlist, StringComparison.OrdinalIgnoreCase))
            {
                fileId = fileId.Substring(Fdlist.Length);
            }

            if (long.TryParse(fileId, out var longId))
            {
                FileIdNum = longId;
            }
        }

        /// <summary>
        /// A zero size is shown as a fixed under-one-kilobyte label instead of being formatted.
        /// </summary>
        public string SizeString() => Size == 0 ? "< 1.00 KB" : Size.ToSizeString();

        public override string ToString() => DateTime.ToString(CultureInfo.InvariantCulture) + ", " + SizeString();

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (!(obj is DataUnitVersion))
            {
                return false;
            }
            return Equals((DataUnitVersion)obj);
        }

        public bool Equals(DataUnitVersion other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // FileIdNum is left out because it is derived from FileID.
            return other.FileID == FileID &&
                   other.DeltaID == DeltaID &&
                   other.DateTime.Equals(DateTime) &&
                   other.Size == Size;
        }

        public override int GetHashCode()
            => ((((FileID.GetHashCode() * 397) ^ DeltaID.GetHashCode()) * 397) ^ DateTime.GetHashCode()) * 397 ^
               Size.GetHashCode();
    }
}
