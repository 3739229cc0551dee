/*
 * Presents a property through the class type it is viewed from, and converts its type and
 * accessors using that owner's generic arguments. Names, special-name flags, the indexer test and
 * custom attributes are forwarded directly, and each read of the attributes builds a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Utils;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public class JetMetadataPropertyLite : IMetadataPropertyLite
  {
    private readonly IMetadataClassType myOwnerType;
    public IMetadataProperty MetadataProperty { get; }

    public JetMetadataPropertyLite(IMetadataProperty metadataProperty, IMetadataClassType ownerType)
    {
      myOwnerType = ownerType;
      MetadataProperty = metadataProperty;
    }

    public string Name => MetadataProperty.Name;

    public bool IsSpecialName => MetadataProperty.IsSpecialName;
    public bool IsRTSpecialName => MetadataProperty.IsRuntimeSpecialName;

    /// <summary>
    /// This is the owner passed to the constructor, not the property's metadata declaring type.
    /// </summary>
    public IMetadataTypeLite DeclaringType => myOwnerType.ToLite();

    /// <summary>
    /// As for fields, generic parameters in the property type are replaced with the owner's arguments.
    /// </summary>
    public IMetadataTypeLite Type => MetadataTypeUtil.SubstituteGenericArguments(MetadataProperty.Type, myOwnerType).ToLite();

    /// <summary>
    /// A missing accessor yields null. The accessor's owner comes from FixupPropertyDeclaredType,
    /// which builds a generic declaring type with this property's owner arguments, so the returned
    /// method reports substituted types.
    /// </summary>
    public IMetadataMethodLite Getter => MetadataProperty.Getter?.ToLite(MetadataProperty.Getter.FixupPropertyDeclaredType(myOwnerType));
    public IMetadataMethodLite Setter => MetadataProperty.Setter?.ToLite(MetadataProperty.Setter.FixupPropertyDeclaredType(myOwnerType));

    public bool IsIndexer() => MetadataProperty.IsIndexer();

    public bool HasCustomAttribute(string attributeName) => MetadataProperty.HasCustomAttribute(attributeName);

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => MetadataProperty.CustomAttributes.Select(attribute => attribute.ToLite()).ToList();

    public override string ToString()
    {
      return MetadataProperty.ToString();
    }
  }
}
