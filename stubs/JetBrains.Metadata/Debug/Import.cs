// Replacement for JetBrains.Metadata's Import: one import of a scope, a namespace or a type, with its
// alias if it has one.
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Debug
{
  public class Import
  {
    public Import([CanBeNull] string alias, [CanBeNull] string targetNamespace, MetadataToken targetType)
    {
      Alias = alias;
      TargetNamespace = targetNamespace;
      TargetType = targetType;
    }

    [CanBeNull]
    public string Alias { get; }

    [CanBeNull]
    public string TargetNamespace { get; }

    /// <summary>
    /// MetadataToken.Nil when the import names no type.
    /// </summary>
    public MetadataToken TargetType { get; }
  }
}
