// Replacement for JetBrains.Metadata's ITypeInfoByNameProvider: finds the definition a parsed type
// name names.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Utils.TypeName
{
  public interface ITypeInfoByNameProvider
  {
    /// <summary>
    /// <paramref name="name"/> is a CLR name without generic arguments ("N.Outer+Inner`1");
    /// <paramref name="assemblyName"/> is null when the type name gives none.
    /// </summary>
    [CanBeNull]
    IMetadataTypeInfo GetTypeInfoFromQualifiedName([NotNull] string name, [CanBeNull] AssemblyNameInfo assemblyName, bool searchReferencedAssemblies);
  }
}
