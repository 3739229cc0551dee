namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A sealed marker attribute with no members, usable only inside this assembly.
    /// </summary>
    internal sealed partial class IsUnmanagedAttribute : Attribute
    {
    }
}
