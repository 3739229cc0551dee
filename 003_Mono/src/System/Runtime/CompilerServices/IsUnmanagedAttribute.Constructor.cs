/*
 * Supplies the public parameterless constructor for the partial IsUnmanagedAttribute class.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed partial class IsUnmanagedAttribute : Attribute 
    { 
        public IsUnmanagedAttribute() 
        { 
        } 
    }
}
