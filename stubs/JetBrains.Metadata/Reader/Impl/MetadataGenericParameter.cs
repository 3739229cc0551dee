// Replacement for JetBrains.Metadata's type parameter: a Mono.Cecil GenericParameter of a type or
// method definition.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataGenericParameter : IMetadataGenericParameter
  {
    private readonly GenericParameter myDefinition;
    private readonly MetadataLoader myLoader;

    internal MetadataGenericParameter([NotNull] GenericParameter definition, [NotNull] MetadataLoader loader)
    {
      myDefinition = definition;
      myLoader = loader;
    }

    public string Name => myDefinition.Name;
    public uint Index => (uint) myDefinition.Position;
    public IMetadataTypeInfo TypeOwner => myDefinition.Owner is TypeDefinition type ? myLoader.GetTypeInfo(type) : null;
    public IMetadataMethod MethodOwner => myDefinition.Owner is MethodDefinition method ? myLoader.GetMethod(method) : null;
    public override string ToString() => Name;
  }
}
