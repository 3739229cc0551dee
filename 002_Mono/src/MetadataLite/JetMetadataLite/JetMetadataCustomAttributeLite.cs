/*
 * Exposes a custom attribute through the lite API. Each property converts the wrapped attribute's
 * constructor, positional arguments, and named field and property settings on every read, so each
 * read returns a new list rather than a cached one.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
    public class JetMetadataCustomAttributeLite : IMetadataCustomAttributeLite
    {
        public IMetadataCustomAttribute CustomAttribute { get; }

        public JetMetadataCustomAttributeLite(IMetadataCustomAttribute customAttribute)
        {
            CustomAttribute = customAttribute;
        }

        /// <summary>
        /// A missing constructor yields null; otherwise the constructor is paired with its own
        /// declaring type as a plain class type.
        /// </summary>
        public IMetadataMethodLite UsedConstructor => CustomAttribute.UsedConstructor?.ToLite(CustomAttribute.UsedConstructor.DeclaringType.ToClassType());

        /// <summary>
        /// The list keeps the order of the wrapped arguments.
        /// </summary>
        public IReadOnlyList<IMetadataAttributeValueLite> ConstructorArguments => CustomAttribute.ConstructorArguments.Select((value) => value.ToLite()).ToList();

        public IReadOnlyList<IMetadataFieldInitializationLite> InitializedFields => CustomAttribute.InitializedFields.Select((initialization) => initialization.ToLite()).ToList();

        public IReadOnlyList<IMetadataPropertyInitializationLite> InitializedProperties => CustomAttribute.InitializedProperties.Select((initialization) => initialization.ToLite()).ToList();
    }
}
