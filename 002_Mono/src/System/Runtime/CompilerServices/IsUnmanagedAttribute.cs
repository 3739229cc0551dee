namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The IsUnmanagedAttribute marks generic type parameters that have the 'unmanaged'
    /// constraint. This attribute is synthesized by the compiler. This should not exist in the source or metadata.
    /// </summary>
    internal sealed class IsUnmanagedAttribute : Attribute
    {
        /// <summary>
        /// Defined locally so the compiler can mark 'unmanaged' generic constraints when the target
        /// framework lacks this type.
        /// </summary>
        public IsUnmanagedAttribute()
        {
        }
    }
}
