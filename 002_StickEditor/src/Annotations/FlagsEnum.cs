/*
 * Flag and plain enums for implicit-use targets and kinds, collection access and assertion
 * conditions; composite members are bitwise ORs of single-bit members.
 */
using System;
namespace StickEditor.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Evaluates to 1 | 2 | 4 = 7, leaving out the 8 bit.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// 6 is 2 | 4, so a flag test for ModifyExistingContent also matches UpdatedContent.
        /// </summary>
        UpdatedContent = 6
    }

    /// <summary>
    /// Describes what the assertion condition is about.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
