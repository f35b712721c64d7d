/*
 * Pairs a mount path type with its string value. Equals and GetHashCode both use the type plus a
 * case-sensitive, invariant-culture comparison of the value, so equal paths hash alike.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical
{
    [Serializable]
    public sealed class MountPath : ICloneable
    {
        public MountPathType Type { get; set; }

        public String Value { get; set; }

        public object Clone()
        {
            return new MountPath
                   {
                       Type = Type,
                       Value = Value
                   };
        }

        public override bool Equals(object obj)
        {
            var val = obj as MountPath;

            if (ReferenceEquals(val, null))
            {
                return false;
            }

            if (ReferenceEquals(this, val))
            {
                return true;
            }

            return Type == val.Type && Value.Equals(val.Value, StringComparison.InvariantCulture);
        }

        public override int GetHashCode()
        {
            // A null Value adds 0, so the hash falls back to the type's hash alone.
            return Type.GetHashCode() ^ (Value == null ? 0 : StringComparer.InvariantCulture.GetHashCode(Value));
        }

        public override string ToString()
        {
            // Backslashes are doubled for the JSON-like output, so a value C:\data is written as
            // C:\\data.
            return String.Format(@"{0}""Type"":""{2}"", ""Value"":""{3}""{1}", "{", "}", Type, Value.Replace(@"\", @"\\"));
        }
    }
}
