// Replacement for JetBrains.Metadata's property: a Mono.Cecil PropertyDefinition.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataProperty : IMetadataProperty
  {
    private readonly PropertyDefinition myDefinition;
    private readonly MetadataLoader myLoader;

    internal MetadataProperty([NotNull] PropertyDefinition definition, [NotNull] MetadataLoader loader)
    {
      myDefinition = definition;
      myLoader = loader;
    }

    public string Name => myDefinition.Name;
    public IMetadataTypeInfo DeclaringType => myLoader.GetTypeInfo(myDefinition.DeclaringType);
    public IMetadataType Type => myLoader.GetType(myDefinition.PropertyType);
    public IMetadataMethod Getter => myDefinition.GetMethod == null ? null : myLoader.GetMethod(myDefinition.GetMethod);
    public IMetadataMethod Setter => myDefinition.SetMethod == null ? null : myLoader.GetMethod(myDefinition.SetMethod);
    public bool IsIndexer() => myDefinition.HasParameters;
    public bool IsSpecialName => myDefinition.IsSpecialName;
    public bool IsRuntimeSpecialName => myDefinition.IsRuntimeSpecialName;
    public IMetadataCustomAttribute[] CustomAttributes => myLoader.GetCustomAttributes(myDefinition);
    public bool HasCustomAttribute(string attributeName) => MetadataLoader.HasCustomAttribute(myDefinition, attributeName);
    public override string ToString() => myDefinition.FullName;
  }
}
