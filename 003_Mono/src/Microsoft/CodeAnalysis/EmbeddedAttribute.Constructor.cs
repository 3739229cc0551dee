/*
 * Supplies the public parameterless constructor for the partial EmbeddedAttribute class.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed partial class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}
