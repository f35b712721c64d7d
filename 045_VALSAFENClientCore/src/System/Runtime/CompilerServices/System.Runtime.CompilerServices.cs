using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Defined here because .NET Framework 4.8 does not include these nullable attribute types.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableAttribute  : Attribute
    {
        /// <summary>
        /// One byte for each type part, in the order of the nullable annotation encoding.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// The single byte form applies the same flag to the whole type.
        /// </summary>
        public NullableAttribute(byte c)
        {
            this.NullableFlags = new byte[] { c };
        }

        public NullableAttribute(byte[] c)
        {
            this.NullableFlags = c;
        }
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Method |
        AttributeTargets.Struct |
        AttributeTargets.Delegate |
        AttributeTargets.Interface,
        AllowMultiple = false, Inherited = false)]
    sealed class NullableContextAttribute  : Attribute
    {
        /// <summary>
        /// The default nullability for the members inside the marked scope.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte c)
        {
            this.Flag = c;
        }
    }
}
