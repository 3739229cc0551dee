/*
 * Adapts one attribute argument value to the lite API, wrapping its declared type and, when the
 * value is itself a metadata type, wrapping that value too.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
    public class JetMetadataAttributeValueLite : IMetadataAttributeValueLite
    {
        private readonly MetadataAttributeValue myValue;

        public JetMetadataAttributeValueLite(MetadataAttributeValue value)
        {
            myValue = value;
        }

        public IMetadataTypeLite Type => myValue.Type.ToLite();

        /// <summary>
        /// Any other value, null included, is returned as it is.
        /// </summary>
        public object Value => (myValue.Value as IMetadataType)?.ToLite() ?? myValue.Value;
    }
}
