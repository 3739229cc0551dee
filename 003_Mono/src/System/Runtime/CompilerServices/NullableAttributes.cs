#nullable enable

using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue |
        AttributeTargets.Class |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false
    )]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag is stored as a one-element array, so readers always see an array.
        /// </summary>
        public NullableAttribute(byte d)
        {
            NullableFlags = new byte[] { d };
        }

        /// <summary>
        /// The array is kept as passed, not copied.
        /// </summary>
        public NullableAttribute(byte[] d)
        {
            NullableFlags = d;
        }
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The value is stored unchanged in Version; nothing here checks its range.
        /// </summary>
        public RefSafetyRulesAttribute(int d)
        {
            Version = d;
        }
    }
}
