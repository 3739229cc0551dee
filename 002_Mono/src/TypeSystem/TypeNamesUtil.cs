/*
 * Parses a type name string into a metadata type without resolving any assembly. Every named type
 * becomes unresolved type info that carries only its name and its assembly name.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Metadata.Utils.TypeName;

namespace TypeSystem
{
  public static class TypeNamesUtil
  {
    [NotNull]
    public static IMetadataType ParseTypeName([NotNull] string typeName)
    {
      return new MetadataSpecificTypeNameParser(typeName, UnresolvedTypeInfoByNameProvider.INSTANCE,
        searchReferencedAssemblies: false).Parse();
    }

    class UnresolvedTypeInfoByNameProvider : ITypeInfoByNameProvider
    {
      /// <summary>
      /// Private constructor; the shared INSTANCE is the only instance, since the provider keeps no
      /// state.
      /// </summary>
      UnresolvedTypeInfoByNameProvider()
      {
      }

      public IMetadataTypeInfo GetTypeInfoFromQualifiedName(string name, AssemblyNameInfo assemblyName, bool searchReferencedAssemblies)
      {
        return new UnresolvedTypeInfo(name, assemblyName);
      }

      public static readonly UnresolvedTypeInfoByNameProvider INSTANCE = new UnresolvedTypeInfoByNameProvider();
    }
  }
}
