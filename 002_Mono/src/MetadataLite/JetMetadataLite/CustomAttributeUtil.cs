/*
 * Extension lookups that return the value a custom attribute assigns to a named property or field,
 * or null when the attribute sets no member of that name.
 */
using System.Linq;
using JetBrains.Metadata.Reader.API;

namespace MetadataLite.JetMetadataLite
{
    public static class CustomAttributeUtil
    {
        public static MetadataAttributeValue? GetPropertyValue(this IMetadataCustomAttribute attribute, string name)
        {
            // The first member whose name matches exactly wins, and names are compared
            // case-sensitively.
            return attribute.InitializedProperties.FirstOrDefault(prop => prop.Property.Name == name)?.Value;
        }

        public static MetadataAttributeValue? GetFieldValue(this IMetadataCustomAttribute attribute, string name)
        {
            return attribute.InitializedFields.FirstOrDefault(prop => prop.Field.Name == name)?.Value;
        }
    }
}
