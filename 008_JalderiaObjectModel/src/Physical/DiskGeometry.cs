/*
 * Holds a disk's sector size and its cylinder, track and sector counts. Equals compares them field
 * by field, and Clone copies all four values into a new instance. ToString writes them as a
 * JSON-like object.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public sealed class DiskGeometry : System.ICloneable
    {
        public uint BytesPerSector { get; set; }

        public ulong Cylinders { get; set; }

        public uint SectorsPerTrack { get; set; }

        public uint TracksPerCylinder { get; set; }

        public override bool Equals(object obj)
        {
            var val = obj as DiskGeometry;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            // All four values must match, so two separate instances holding the same numbers are
            // equal.
            return BytesPerSector == val.BytesPerSector
                   && Cylinders == val.Cylinders
                   && SectorsPerTrack == val.SectorsPerTrack
                   && TracksPerCylinder == val.TracksPerCylinder;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The braces are passed in as arguments {0} and {1} because a literal brace in a
            // format string would have to be doubled. The output looks like {"BytesPerSector":
            // 512, "Cylinders": ...}.
            return String.Format(@"{0}""BytesPerSector"": {2}, ""Cylinders"": {3}, ""SectorsPerTrack"": {4}, ""TracksPerCylinder"": {5}{1}", "{", "}", BytesPerSector, Cylinders, SectorsPerTrack, TracksPerCylinder);
        }

        public object Clone()
        {
            return new DiskGeometry
            {
                BytesPerSector = this.BytesPerSector,
                Cylinders = this.Cylinders,
                SectorsPerTrack = this.SectorsPerTrack,
                TracksPerCylinder = this.TracksPerCylinder
            };
        }
    }
}
