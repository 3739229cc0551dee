// Replacement for JetBrains.Metadata's IMetadataType: a type as a signature names it (a class type with
// its generic arguments, an array, a pointer, a by-ref, a type parameter). Implementations compare by
// value, see MetadataTypeComparer.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataType
  {
    /// <summary>
    /// The CLR form, e.g. "System.Collections.Generic.List`1[[System.Int32, mscorlib, ...]]".
    /// </summary>
    string FullName { get; }

    string AssemblyQualifiedName { get; }

    /// <summary>
    /// False when the type could not be found (NullType).
    /// </summary>
    bool IsResolved { get; }
  }
}
