/*
 * Presents a field together with the class type it is seen through, so that its reported type can
 * carry that owner's generic arguments. Access flags, literal data, names and attributes are
 * forwarded straight to the wrapped field. The constructor is internal, so callers get instances
 * from the conversion helpers.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public class JetMetadataFieldLite : IMetadataFieldLite
  {
    /// <summary>
    /// The owner may be a constructed generic type; it drives type substitution and is what
    /// DeclaringType reports.
    /// </summary>
    private readonly IMetadataClassType myOwnerType;
    public IMetadataField MetadataField { get; }

    internal JetMetadataFieldLite(IMetadataField metadataField, IMetadataClassType ownerType)
    {
      myOwnerType = ownerType;
      MetadataField = metadataField;
    }

    public string Name => MetadataField.Name;

    /// <summary>
    /// Following the substitution rule stated for properties, a field typed T and read through an
    /// owner built with int reports int.
    /// </summary>
    public IMetadataTypeLite Type => MetadataTypeUtil.SubstituteGenericArguments(MetadataField.Type, myOwnerType).ToLite();

    public bool IsPrivate => MetadataField.IsPrivate;
    public bool IsPublic => MetadataField.IsPublic;
    public bool IsFamily => MetadataField.IsFamily;
    public bool IsFamilyAndAssembly => MetadataField.IsFamilyAndAssembly;
    public bool IsFamilyOrAssembly => MetadataField.IsFamilyOrAssembly;
    public bool IsAssembly => MetadataField.IsAssembly;
    public bool IsStatic => MetadataField.IsStatic;

    public bool IsLiteral => MetadataField.IsLiteral;
    public object GetLiteralValue() => MetadataField.GetLiteralValue();

    public bool IsSpecialName => MetadataField.IsSpecialName;
    public bool IsRTSpecialName => MetadataField.IsRuntimeSpecialName;

    /// <summary>
    /// This is the owner passed in, not the declaring type recorded in the field's metadata.
    /// </summary>
    public IMetadataTypeLite DeclaringType => myOwnerType.ToLite();

    public bool HasCustomAttribute(string attributeName) => MetadataField.HasCustomAttribute(attributeName);

    /// <summary>
    /// Each read converts the attributes again into a new list.
    /// </summary>
    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => MetadataField.CustomAttributes.Select(attribute => attribute.ToLite()).ToList();

    public override string ToString()
    {
      return MetadataField.ToString();
    }
  }
}
