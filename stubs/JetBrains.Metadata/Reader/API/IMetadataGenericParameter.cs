// Replacement for JetBrains.Metadata's IMetadataGenericParameter: a type parameter of a type or method.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataGenericParameter
  {
    string Name { get; }

    /// <summary>
    /// Position in the owner's type parameter list.
    /// </summary>
    uint Index { get; }

    /// <summary>
    /// The owning type; null for a method's type parameter.
    /// </summary>
    [CanBeNull]
    IMetadataTypeInfo TypeOwner { get; }

    /// <summary>
    /// The owning method; null for a type's type parameter.
    /// </summary>
    [CanBeNull]
    IMetadataMethod MethodOwner { get; }
  }
}
