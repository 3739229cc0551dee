namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A sealed marker attribute with no members, visible only inside this assembly.
    /// </summary>
    internal sealed partial class EmbeddedAttribute : System.Attribute
    {
    }
}
