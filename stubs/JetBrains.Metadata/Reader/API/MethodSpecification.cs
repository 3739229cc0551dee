// Replacement for JetBrains.Metadata's MethodSpecification: a method as seen through an owner type
// (e.g. List<int>.Add), with the method's own generic arguments when a call gives them.
using System.Linq;
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public class MethodSpecification
  {
    /// <summary>
    /// A null owner means the method's declaring type itself; null method arguments mean none.
    /// </summary>
    public MethodSpecification([NotNull] IMetadataMethod method, [CanBeNull] IMetadataClassType ownerType, [CanBeNull] IMetadataType[] methodArguments = null)
    {
      Method = method;
      OwnerType = ownerType ?? method.DeclaringType.ToClassType();
      MethodArguments = methodArguments ?? new IMetadataType[0];
    }

    [NotNull]
    public IMetadataMethod Method { get; }

    [NotNull]
    public IMetadataClassType OwnerType { get; }

    [NotNull, ItemNotNull]
    public IMetadataType[] MethodArguments { get; }

    public override bool Equals(object obj) =>
      obj is MethodSpecification other && Method.Equals(other.Method) && OwnerType.Equals(other.OwnerType) &&
      MethodArguments.SequenceEqual(other.MethodArguments, MetadataTypeComparer.Instance);

    public override int GetHashCode() => Method.GetHashCode() * 31 + OwnerType.GetHashCode();

    public override string ToString() => $"{OwnerType.FullName}::{Method.Name}";
  }
}
