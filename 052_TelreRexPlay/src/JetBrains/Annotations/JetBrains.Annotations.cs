using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Kind of condition an assertion method checks on its argument.
    /// </summary>
    internal enum AssertionConditionType
    {
        /// <summary>The argument must be true.</summary>
        IS_TRUE = 0,

        /// <summary>The argument must be false.</summary>
        IS_FALSE = 1,

        /// <summary>The argument must be null.</summary>
        IS_NULL = 2,

        /// <summary>The argument must not be null.</summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// How an access affects the contents of a collection.
    /// </summary>
    [Flags]
    internal enum CollectionAccessType
    {
        /// <summary>The contents are neither read nor changed.</summary>
        None = 0,

        /// <summary>The contents are read.</summary>
        Read = 1,

        /// <summary>Existing contents are changed.</summary>
        ModifyExistingContent = 2,

        /// <summary>Contents are changed and new items may be added.</summary>
        UpdatedContent = 6,
    }

    /// <summary>
    /// Specifies the details of implicitly used symbol.
    /// </summary>
    [Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>Access, assignment and instantiation with a fixed constructor signature.</summary>
        Default = Access | Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,

        /// <summary>Only entity marked with attribute considered used.</summary>
        Access = 1,

        /// <summary>Indicates implicit assignment to a field.</summary>
        Assign = 2,

        /// <summary>Indicates implicit instantiation of a type.</summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>Indicates implicit instantiation of a type with members.</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what members of the class or struct are
    /// considered to be implicitly used.
    /// </summary>
    [Flags]
    internal enum ImplicitUseTargetFlags
    {
        /// <summary>Only the decorated type itself is considered implicitly used.</summary>
        Default = Itself,

        /// <summary>Only the decorated type itself is considered implicitly used.</summary>
        Itself = 1,

        /// <summary>Members of the decorated type are considered implicitly used.</summary>
        Members = 2,

        /// <summary>The decorated type and its members are considered implicitly used.</summary>
        WithMembers = Itself | Members
    }
}
