/*
 * Recognizes explicit interface property implementations by their qualified name. It splits the
 * name at the last dot and looks for the named interface among the declaring type's bases and
 * interfaces.
 */
using System.Linq;
using MetadataLite.API.Formatting;

namespace MetadataLite.API
{
  public static class MetadataPropertyLiteEx
  {
    public static bool IsExplicitImplementation(this IMetadataPropertyLite property, out IMetadataPropertyLite implementedInterfaceProperty)
    {
      implementedInterfaceProperty = null;

      var propertyQualifiedName = property.Name;
      var separator = propertyQualifiedName.LastIndexOf('.');

      // Text must exist on both sides of the dot; "System.Collections.ICollection.Count" splits
      // into System.Collections.ICollection and Count.
      if (separator > 0 && separator < propertyQualifiedName.Length - 1)
      {
        var interfaceTypeName = propertyQualifiedName.Substring(0, separator);
        var propertyFriendlyName = propertyQualifiedName.Substring(separator + 1);
        var interfaceType = property.DeclaringType.GetGenericTypeDefinition()
          .GetBaseTypesAndInterfacesRecursively()
          .FirstOrDefault(baseInterface => baseInterface.FormatCSharp(FQNOptions) == interfaceTypeName);
        if (interfaceType == null)
        {
          return false;
        }

        implementedInterfaceProperty = interfaceType.GetProperties().FirstOrDefault(interfaceProperty => interfaceProperty.Name == propertyFriendlyName);
        return implementedInterfaceProperty != null;
      }

      return false;
    }

    /// <summary>
    /// These options format full names without assembly qualification or keyword aliases, so
    /// System.Int32 stays System.Int32 rather than int.
    /// </summary>
    internal static readonly ITypeFormattingOptions FQNOptions = new TypeFormattingOptions
      {AssemblyQualification = false, FullyQualifiedNames = true, UseTypeAliases = false};
  }
}
