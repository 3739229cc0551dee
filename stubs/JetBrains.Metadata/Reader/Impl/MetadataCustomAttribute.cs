// Replacement for JetBrains.Metadata's custom attribute: a Mono.Cecil CustomAttribute with its
// constructor and named arguments.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Cecil;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataCustomAttribute : IMetadataCustomAttribute
  {
    private readonly CustomAttribute myAttribute;
    private readonly MetadataLoader myLoader;

    internal MetadataCustomAttribute([NotNull] CustomAttribute attribute, [NotNull] MetadataLoader loader)
    {
      myAttribute = attribute;
      myLoader = loader;
    }

    public IMetadataMethod UsedConstructor => myLoader.Resolve(myAttribute.Constructor) is { } constructor ? myLoader.GetMethod(constructor) : null;

    public MetadataAttributeValue[] ConstructorArguments => myAttribute.ConstructorArguments.Select(ToValue).ToArray();

    /// <summary>
    /// Named arguments whose field can't be found in the attribute type or its bases are left out.
    /// </summary>
    public IMetadataCustomAttributeFieldInitialization[] InitializedFields =>
      (from argument in myAttribute.Fields
        let initializedField = FindMember(type => type.GetFields(), argument.Name)
        where initializedField != null
        select (IMetadataCustomAttributeFieldInitialization) new MetadataCustomAttributeFieldInitialization(initializedField, ToValue(argument.Argument))).ToArray();

    public IMetadataCustomAttributePropertyInitialization[] InitializedProperties =>
      (from argument in myAttribute.Properties
        let initializedProperty = FindMember(type => type.GetProperties(), argument.Name)
        where initializedProperty != null
        select (IMetadataCustomAttributePropertyInitialization) new MetadataCustomAttributePropertyInitialization(initializedProperty, ToValue(argument.Argument))).ToArray();

    [CanBeNull]
    private T FindMember<T>([NotNull] System.Func<IMetadataTypeInfo, IEnumerable<T>> members, string name) where T : class, IMetadataTypeMember
    {
      var type = (myLoader.GetType(myAttribute.AttributeType) as IMetadataClassType)?.Type;
      for (; type != null; type = type.Base?.Type)
      {
        var member = members(type).FirstOrDefault(candidate => candidate.Name == name);
        if (member != null)
          return member;
      }

      return null;
    }

    private MetadataAttributeValue ToValue(CustomAttributeArgument argument)
    {
      switch (argument.Value)
      {
        case CustomAttributeArgument boxed:
          return ToValue(boxed);
        case CustomAttributeArgument[] elements:
          return new MetadataAttributeValue(myLoader.GetType(argument.Type), elements.Select(ToValue).ToArray());
        case TypeReference type:
          return new MetadataAttributeValue(myLoader.GetType(argument.Type), myLoader.GetType(type));
        default:
          return new MetadataAttributeValue(myLoader.GetType(argument.Type), argument.Value);
      }
    }

    public override string ToString() => myAttribute.AttributeType.FullName;
  }
}
