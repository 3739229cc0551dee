/*
 * Queries metadata for a type's base type, its methods filtered by binding flags and optionally by
 * name with case-sensitivity, and a method's declaring type.
 */
using System.Reflection;
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation.Metadata
{
  public interface IMetadataTools<TMetaType, TMetaMethod>
  {
    [CanBeNull]
    TMetaType GetBaseType(TMetaType type);

    TMetaMethod[] GetMethods(TMetaType typeInfo, BindingFlags flags = BindingFlags.Default);

    TMetaMethod[] GetMethods(
      TMetaType typeInfo,
      string name,
      bool caseSensitive = true,
      BindingFlags flags = BindingFlags.Default);

    TMetaType GetDeclaringType(TMetaMethod method);
  }
}
