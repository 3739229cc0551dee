/*
 * A settable holder for the three flags that FormatCSharp reads; each one starts as false.
 */
namespace MetadataLite.API.Formatting
{
  public class TypeFormattingOptions : ITypeFormattingOptions
  {
    public bool FullyQualifiedNames { get; set; }
    public bool AssemblyQualification { get; set; }
    public bool UseTypeAliases { get; set; }
  }
}
