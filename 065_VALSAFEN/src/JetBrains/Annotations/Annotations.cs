using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Flag values; UpdatedContent includes ModifyExistingContent.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4
    }

    /// <summary>
    ///   Assertion condition type
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Indicates that the marked parameter should be evaluated to true</summary>
        IS_TRUE,

        /// <summary>Indicates that the marked parameter should be evaluated to false</summary>
        IS_FALSE,

        /// <summary>Indicates that the marked parameter should be evaluated to null value</summary>
        IS_NULL,

        /// <summary>Indicates that the marked parameter should be evaluated to not null value</summary>
        IS_NOT_NULL
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines access, assignment and fixed-signature instantiation, so a test against
        /// any of those bits also matches it.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers covers both the item itself and its members.
        /// </summary>
        WithMembers = Itself | Members
    }
}
