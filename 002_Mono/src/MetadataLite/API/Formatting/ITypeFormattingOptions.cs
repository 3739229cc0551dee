/*
 * Declares settable switches that control how type names are formatted.
 */
namespace MetadataLite.API.Formatting
{
  public interface ITypeFormattingOptions
  {
    bool FullyQualifiedNames { get; set; }
    bool AssemblyQualification { get; set; }
    bool UseTypeAliases { get; set; }
  }
}
