/*
 * Extension factories that wrap each metadata reader element in its lite adapter; the adapters
 * call back into these factories for every element they expose. Each ToLite call allocates a new
 * wrapper, so any equality between results comes from the wrappers that define it. Elements whose
 * types depend on generic context take an owner class type. FixupPropertyDeclaredType works out
 * that owner for property accessors.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Util;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
  public static class JetMetadataToLite
  {
    [NotNull]
    public static IMetadataTypeLite ToLite([NotNull] this IMetadataType type)
    {
      return new JetMetadataTypeLite(type);
    }

    [NotNull]
    public static IMetadataFieldLite ToLite([NotNull] this IMetadataField field, [NotNull] IMetadataClassType ownerType)
    {
      return new JetMetadataFieldLite(field, ownerType);
    }

    [NotNull]
    public static IMetadataPropertyLite ToLite([NotNull] this IMetadataProperty property, [NotNull] IMetadataClassType ownerType)
    {
      return new JetMetadataPropertyLite(property, ownerType);
    }

    [NotNull]
    public static IMetadataMethodLite ToLite([NotNull] this IMetadataMethod method, [NotNull] IMetadataClassType ownerType)
    {
      // The result has no method generic arguments; use MakeGenericMethod on it to add them.
      return new JetMetadataMethodLite(method, ownerType);
    }

    [NotNull]
    public static IMetadataParameterLite ToLite([NotNull] this IMetadataParameter parameter, int index, [NotNull] IMetadataClassType ownerType)
    {
      return new JetMetadataParameterLite(parameter, index, ownerType);
    }

    [NotNull]
    public static IMetadataAssemblyLite ToLite([NotNull] this IMetadataAssembly assembly)
    {
      return new JetMetadataAssemblyLite(assembly);
    }
    [NotNull]
    public static IMetadataCustomAttributeLite ToLite([NotNull] this IMetadataCustomAttribute attribute)
    {
      return new JetMetadataCustomAttributeLite(attribute);
    }

    [NotNull]
    public static IMetadataAttributeValueLite ToLite(this MetadataAttributeValue value)
    {
      return new JetMetadataAttributeValueLite(value);
    }

    [NotNull]
    public static IMetadataFieldInitializationLite ToLite([NotNull] this IMetadataCustomAttributeFieldInitialization initialization)
    {
      return new JetMetadataFieldInitializationLite(initialization);
    }


    [NotNull]
    public static IMetadataPropertyInitializationLite ToLite([NotNull] this IMetadataCustomAttributePropertyInitialization initialization)
    {
      return new JetMetadataPropertyInitializationLite(initialization);
    }

    /// <summary>
    /// Returns the class type an accessor should be seen through. A non-generic declaring type is
    /// used as a plain class type. Otherwise the declaring type is constructed with the property
    /// owner's arguments: an accessor declared on List&lt;T&gt; and seen from List&lt;int&gt; gets
    /// List&lt;int&gt;. This relies on the owner's arguments lining up with the declaring type's
    /// type parameters.
    /// </summary>
    [NotNull]
    internal static IMetadataClassType FixupPropertyDeclaredType([NotNull] this IMetadataMethod accessor, [NotNull] IMetadataClassType propertyOwner)
    {
      var declaringType = accessor.DeclaringType;
      var declaredType = declaringType.ToClassType();
      if (declaringType.TypeParameters.Length != 0)
      {
        // The cast throws if the constructed type is not a class type.
        declaredType = (IMetadataClassType)MetadataTypeUtil.MakeGenericType(declaredType, propertyOwner.Arguments);
      }

      return declaredType;
    }

  }
}
