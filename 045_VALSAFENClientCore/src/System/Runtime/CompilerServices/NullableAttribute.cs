#pragma warning disable

namespace System.Runtime.CompilerServices
{
    // A C# 8.0 compiler will recognize the attribute and use it to apply semantics
    // about nullability the same as is used if the attributes are emitted by the compiler itself.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }

    /// <summary>
    /// A C# 8.0 compiler will recognize the attribute and use it to apply semantics
    /// about nullability the same as is used if the attributes are emitted by the compiler itself.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Holds one flag per type position. The byte constructor stores a one-element array.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte a)
        {
            NullableFlags = new[] { a };
        }

        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }
}

#pragma warning restore
