/*
 * Resolves a type from an assembly-qualified name string, either in an app domain given by id or
 * in the app domain a stack frame runs in. The string is first parsed into a metadata type name
 * and looked up in the type universe, and the metadata type found is then reified for that domain.
 * Non-strict variants return null when the lookup fails, and strict variants turn that null into
 * an InvalidOperationException that names the type and the domain.
 */
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.CallStacks;
using MetadataLite.API;
using TypeSystem;
using System;
using JetBrains.Annotations;

namespace TypeSystem
{
  public static class ITypeUniverseEx
  {
    [CanBeNull]
    public static IMetadataTypeLite GetTypeByAssemblyQualifiedName(
      [NotNull] this ITypeUniverse typeUniverse,
      ulong appDomainId, [NotNull] string aqn)
    {
      // Parsing resolves no assembly; the parsed name only serves as the key for the universe's
      // own lookup.
      return typeUniverse.GetTypeByAssemblyQualifiedName(appDomainId, TypeNamesUtil.ParseTypeName(aqn));
    }

    [CanBeNull]
    public static IMetadataTypeLite GetTypeByAssemblyQualifiedName(
      [NotNull] this ITypeUniverse typeUniverse,
      [NotNull] IStackFrame frame, [NotNull] string aqn)
    {
      return typeUniverse.GetTypeByAssemblyQualifiedName(frame, TypeNamesUtil.ParseTypeName(aqn));
    }

    [NotNull]
    public static IReifiedType GetReifiedTypeStrict(this ITypeUniverse typeUniverse, [NotNull] IStackFrame frame, string aqn)
    {
      return GetReifiedType(typeUniverse, frame, aqn) ??
             throw new InvalidOperationException($"Type {aqn} is not found in app domain {frame.GetAppDomainId()}");
    }

    [CanBeNull]
    public static IReifiedType GetReifiedType(this ITypeUniverse typeUniverse, [NotNull] IStackFrame frame, string aqn)
    {
      var metadataTypeLite = GetTypeByAssemblyQualifiedName(typeUniverse, frame, aqn);
      // Reification uses the frame's app domain id, so the result belongs to the domain the frame
      // runs in.
      return metadataTypeLite == null ? null : typeUniverse.GetReifiedType(frame.GetAppDomainId(), metadataTypeLite);
    }

    [CanBeNull]
    public static IReifiedType GetReifiedType(this ITypeUniverse typeUniverse, ulong appDomainId, string aqn)
    {
      var metadataTypeLite = GetTypeByAssemblyQualifiedName(typeUniverse, appDomainId, aqn);
      if (metadataTypeLite == null) return null;
      return typeUniverse.GetReifiedType(appDomainId, metadataTypeLite);
    }

    [NotNull]
    public static IReifiedType GetReifiedTypeStrict(this ITypeUniverse typeUniverse, ulong appDomainId, string aqn)
    {
      return GetReifiedType(typeUniverse, appDomainId, aqn) ??
             throw new InvalidOperationException($"Type {aqn} is not found in app domain {appDomainId}");
    }
  }
}
