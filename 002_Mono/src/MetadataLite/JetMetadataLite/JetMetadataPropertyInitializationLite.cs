/*
 * Wraps one named property assignment from a custom attribute and converts the property and its
 * assigned value to lite objects on every read.
 */
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
    public class JetMetadataPropertyInitializationLite : IMetadataPropertyInitializationLite
    {
        private readonly IMetadataCustomAttributePropertyInitialization myInitialization;

        public JetMetadataPropertyInitializationLite(IMetadataCustomAttributePropertyInitialization initialization)
        {
            myInitialization = initialization;
        }

        /// <summary>
        /// The property is viewed through its own declaring type, so no outside generic arguments
        /// are applied to it.
        /// </summary>
        public IMetadataPropertyLite Property => myInitialization.Property.ToLite(myInitialization.Property.DeclaringType.ToClassType());

        public IMetadataAttributeValueLite Value => myInitialization.Value.ToLite();
    }
}
