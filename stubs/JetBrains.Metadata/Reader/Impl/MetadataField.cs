// Replacement for JetBrains.Metadata's field: a Mono.Cecil FieldDefinition.
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataField : IMetadataField
  {
    private readonly FieldDefinition myDefinition;
    private readonly MetadataLoader myLoader;

    internal MetadataField([NotNull] FieldDefinition definition, [NotNull] MetadataLoader loader)
    {
      myDefinition = definition;
      myLoader = loader;
    }

    public string Name => myDefinition.Name;
    public IMetadataTypeInfo DeclaringType => myLoader.GetTypeInfo(myDefinition.DeclaringType);
    public IMetadataType Type => myLoader.GetType(myDefinition.FieldType);
    public bool IsPrivate => myDefinition.IsPrivate;
    public bool IsPublic => myDefinition.IsPublic;
    public bool IsFamily => myDefinition.IsFamily;
    public bool IsFamilyAndAssembly => myDefinition.IsFamilyAndAssembly;
    public bool IsFamilyOrAssembly => myDefinition.IsFamilyOrAssembly;
    public bool IsAssembly => myDefinition.IsAssembly;
    public bool IsStatic => myDefinition.IsStatic;
    public bool IsLiteral => myDefinition.IsLiteral;
    public object GetLiteralValue() => myDefinition.HasConstant ? myDefinition.Constant : null;
    public bool IsSpecialName => myDefinition.IsSpecialName;
    public bool IsRuntimeSpecialName => myDefinition.IsRuntimeSpecialName;
    public IMetadataCustomAttribute[] CustomAttributes => myLoader.GetCustomAttributes(myDefinition);
    public bool HasCustomAttribute(string attributeName) => MetadataLoader.HasCustomAttribute(myDefinition, attributeName);
    public override string ToString() => myDefinition.FullName;
  }
}
