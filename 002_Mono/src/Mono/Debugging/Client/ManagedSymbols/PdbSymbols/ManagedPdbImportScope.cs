/*
 * Exposes a PDB ImportScope as IManagedImportScope, building the parent wrapper and the converted
 * import list on first access and caching both. Imports are converted once per scope, through the
 * reader's SharedCache when it has one, so wrappers over the same ImportScope can share the list.
 * Each Import becomes a ManagedImport whose target type is resolved against the reader's metadata.
 * The type comes from a type token when debugInfoType is not the default; otherwise
 * TargetNamespace is split into an alias and a type name. Unresolved types become NullType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols
{
  public class ManagedPdbImportScope : IManagedImportScope
  {
    private readonly ImportScope myImportScope;
    private IManagedImportScope myParent;
    private IReadOnlyList<IManagedImport> myImports;
    private readonly IManagedPdbSymbolReaderInternal myReader;
    private readonly DebugInfoType myDebugInfoType;

    public ManagedPdbImportScope([NotNull] ImportScope importScope, [NotNull] IManagedPdbSymbolReaderInternal reader, DebugInfoType debugInfoType)
    {
      myImportScope = importScope;
      myReader = reader;
      myDebugInfoType = debugInfoType;
    }

    public IManagedImportScope Parent
    {
      get
      {
        // A root scope returns null on every call and caches nothing.
        var importScope = myImportScope.Parent;
        if (importScope == null)
          return null;

        return myParent ?? (myParent = new ManagedPdbImportScope(importScope, myReader, myDebugInfoType));
      }
    }

    public IReadOnlyList<IManagedImport> Imports => myImports ?? (myImports = GetOrCreateManagedImports());

    private IReadOnlyList<IManagedImport> GetOrCreateManagedImports()
    {
      if (myReader.SharedCache == null)
        return ConvertToManagedImports(myImportScope);

      return myReader.SharedCache.GetOrCreate(myImportScope, ConvertToManagedImports);
    }

    private IReadOnlyList<IManagedImport> ConvertToManagedImports(ImportScope importScope)
    {
      return importScope.Imports.Select(CreateManagedImport).ToIReadOnlyList();
    }

    private IManagedImport CreateManagedImport(Import import)
    {
      var metadata = myReader.Metadata;
      if (metadata == null)
      {
        // Without metadata no type can be looked up, so only the alias and namespace are kept.
        return new ManagedImport(import.Alias, import.TargetNamespace, NullType.Instance);
      }

      return CreateManagedImport(import, (IMetadataAssembly)metadata);
    }

    private IManagedImport CreateManagedImport([NotNull] Import import, [NotNull] IMetadataAssembly metadata)
    {
      if (myDebugInfoType != default(DebugInfoType))
      {
        var type = import.TargetType != MetadataToken.Nil ? GetMetadataType(import.TargetType) : NullType.Instance;
        return new ManagedImport(import.Alias, import.TargetNamespace, type);
      }

      if (import.TargetNamespace == null)
      {
        return new ManagedImport(import.Alias, import.TargetNamespace, NullType.Instance);
      }

      var qualifiedTypeName = import.TargetNamespace;
      var aliasEnd = qualifiedTypeName.IndexOf(' ');
      // With no space, or a leading or trailing one, the whole string is kept as a namespace.
      if (aliasEnd <= 0 || aliasEnd >= qualifiedTypeName.Length - 1)
      {
        return new ManagedImport(null, qualifiedTypeName, NullType.Instance);
      }

      var alias = qualifiedTypeName.Substring(0, aliasEnd);
      // Steps past the space and one more character: for "x yz.T" the alias is "x" and the type
      // name is "z.T".
      aliasEnd += 2;
      var typeName = qualifiedTypeName.Substring(aliasEnd, qualifiedTypeName.Length - aliasEnd);
      var metadataType = metadata.GetTypeFromQualifiedName(typeName, true);
      if (!metadataType.IsResolved)
      {
        // An unresolved type name is kept in the namespace slot; a resolved type clears the
        // namespace instead.
        return new ManagedImport(alias, typeName, NullType.Instance);
      }

      return new ManagedImport(alias, null, metadataType);
    }

    [NotNull]
    private IMetadataType GetMetadataType(MetadataToken targetType)
    {
      var metadata = myReader.Metadata;
      if (metadata == null)
        return NullType.Instance;

      // Only TypeDef, TypeRef and TypeSpec tokens can name a type; any other kind of token gives
      // NullType.
      if (!targetType.IsTypeDef && !targetType.IsTypeRef && !targetType.IsTypeSpec)
      {
        return NullType.Instance;
      }

      var classType = metadata.GetTypeFromToken(targetType);
      // The type-info lookup runs for a TypeRef that GetTypeFromToken left null, and for every
      // TypeDef whatever the first result was.
      if (classType == null && targetType.IsTypeRef || targetType.IsTypeDef)
      {
        classType = ((IMetadataAssembly)metadata).GetTypeInfoFromToken(targetType).ToClassType();
      }

      return classType ?? NullType.Instance;
    }
  }
}
