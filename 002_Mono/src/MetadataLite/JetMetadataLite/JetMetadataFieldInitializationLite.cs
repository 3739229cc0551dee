/*
 * Wraps one named field assignment from a custom attribute and converts the field and its assigned
 * value to lite objects on every read.
 */
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
    public class JetMetadataFieldInitializationLite : IMetadataFieldInitializationLite
    {
        private readonly IMetadataCustomAttributeFieldInitialization myInitialization;

        public JetMetadataFieldInitializationLite(IMetadataCustomAttributeFieldInitialization initialization)
        {
            myInitialization = initialization;
        }

        /// <summary>
        /// The field is viewed through its own declaring type, so no outside generic arguments are
        /// applied to it.
        /// </summary>
        public IMetadataFieldLite Field => myInitialization.Field.ToLite(myInitialization.Field.DeclaringType.ToClassType());

        public IMetadataAttributeValueLite Value => myInitialization.Value.ToLite();
    }
}
