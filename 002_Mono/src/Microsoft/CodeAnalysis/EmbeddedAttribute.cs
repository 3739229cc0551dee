namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Embedded attribute used to pull into the PdbToolsReferences assembly for custom attribute usages
    /// that are synthetically added by the compiler.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// Compiler-referenced marker type, defined here so synthesized attribute usages resolve
        /// within this assembly.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
