// Replacement for JetBrains.Metadata's type definition: a Mono.Cecil TypeDefinition.
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;
using MetadataToken = JetBrains.Metadata.Access.MetadataToken;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataTypeInfo : IMetadataTypeInfo
  {
    private readonly TypeDefinition myDefinition;
    private readonly MetadataLoader myLoader;
    private IMetadataField[] myFields;
    private IMetadataProperty[] myProperties;

    internal MetadataTypeInfo([NotNull] TypeDefinition definition, [NotNull] MetadataLoader loader)
    {
      myDefinition = definition;
      myLoader = loader;
    }

    public string Name => myDefinition.Name;
    public string FullyQualifiedName => myDefinition.FullName.Replace('/', '+');

    public string Namespace
    {
      get
      {
        var outermost = myDefinition;
        while (outermost.DeclaringType != null)
          outermost = outermost.DeclaringType;
        return outermost.Namespace;
      }
    }

    public MetadataToken Token => new MetadataToken(myDefinition.MetadataToken.ToUInt32());
    public IMetadataAssembly Assembly => myLoader.GetAssembly(myDefinition.Module);
    public IMetadataTypeInfo DeclaringType => myDefinition.DeclaringType == null ? null : myLoader.GetTypeInfo(myDefinition.DeclaringType);

    public IMetadataGenericParameter[] TypeParameters =>
      myDefinition.GenericParameters.Select(parameter => (IMetadataGenericParameter) myLoader.GetGenericParameter(parameter)).ToArray();

    public IMetadataClassType Base => myDefinition.BaseType == null ? null : myLoader.GetType(myDefinition.BaseType) as IMetadataClassType;

    public IMetadataClassType[] Interfaces =>
      myDefinition.Interfaces.Select(implementation => myLoader.GetType(implementation.InterfaceType)).OfType<IMetadataClassType>().ToArray();

    public IMetadataField[] GetFields() =>
      myFields ?? (myFields = myDefinition.Fields.Select(field => (IMetadataField) new MetadataField(field, myLoader)).ToArray());

    public IMetadataProperty[] GetProperties() =>
      myProperties ?? (myProperties = myDefinition.Properties.Select(property => (IMetadataProperty) new MetadataProperty(property, myLoader)).ToArray());

    public IMetadataMethod[] GetMethods() =>
      myDefinition.Methods.Select(method => (IMetadataMethod) myLoader.GetMethod(method)).ToArray();

    public IMetadataTypeInfo[] GetNestedTypes() =>
      myDefinition.NestedTypes.Select(type => (IMetadataTypeInfo) myLoader.GetTypeInfo(type)).ToArray();

    public bool IsClass => myDefinition.IsClass && !myDefinition.IsValueType;
    public bool IsInterface => myDefinition.IsInterface;
    public bool IsValueType => myDefinition.IsValueType;
    public bool IsImport => myDefinition.IsImport;
    public bool IsPublic => myDefinition.IsPublic;
    public bool IsNotPublic => myDefinition.IsNotPublic;
    public bool IsNestedPublic => myDefinition.IsNestedPublic;
    public bool IsNestedPrivate => myDefinition.IsNestedPrivate;
    public bool IsNestedFamily => myDefinition.IsNestedFamily;
    public bool IsNestedFamilyAndAssembly => myDefinition.IsNestedFamilyAndAssembly;
    public bool IsNestedFamilyOrAssembly => myDefinition.IsNestedFamilyOrAssembly;
    public bool IsNestedAssembly => myDefinition.IsNestedAssembly;
    public bool IsSpecialName => myDefinition.IsSpecialName;
    public bool IsRuntimeSpecialName => myDefinition.IsRuntimeSpecialName;

    public IMetadataCustomAttribute[] CustomAttributes => myLoader.GetCustomAttributes(myDefinition);
    public bool HasCustomAttribute(string attributeName) => MetadataLoader.HasCustomAttribute(myDefinition, attributeName);

    public override string ToString() => FullyQualifiedName;
  }
}
