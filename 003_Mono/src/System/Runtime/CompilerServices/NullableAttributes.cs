/*
 * Defines an attribute that holds nullability flags as a byte array. One constructor wraps a
 * single flag in a one-element array.
 */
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
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte d)
        {
            NullableFlags = new byte[] { d };
        }

        public NullableAttribute(byte[] d)
        {
            // The caller's array reference is stored as is, so a null argument leaves
            // NullableFlags null.
            NullableFlags = d;
        }
    }
}
