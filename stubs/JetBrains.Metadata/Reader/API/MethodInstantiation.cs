// Replacement for JetBrains.Metadata's MethodInstantiation: a method specification with generic
// arguments for the method's own type parameters (none for its definition).
using System.Linq;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public class MethodInstantiation
  {
    public MethodInstantiation([NotNull] MethodSpecification methodSpecification, [NotNull] IMetadataType[] genericArguments)
    {
      MethodSpecification = methodSpecification;
      GenericArguments = genericArguments;
    }

    [NotNull]
    public MethodSpecification MethodSpecification { get; }

    [NotNull, ItemNotNull]
    public IMetadataType[] GenericArguments { get; }

    public override bool Equals(object obj) =>
      obj is MethodInstantiation other && MethodSpecification.Equals(other.MethodSpecification) &&
      GenericArguments.SequenceEqual(other.GenericArguments, MetadataTypeComparer.Instance);

    public override int GetHashCode() => MethodSpecification.GetHashCode() * 31 + GenericArguments.Length;
  }
}
