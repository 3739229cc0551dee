using System;
using JetBrains.Metadata.Reader.API;
using MetadataLite.API;

namespace MetadataLite.JetMetadataLite
{
    /// <summary>
    /// Index is the zero-based position given by the caller, not read from metadata.
    /// </summary>
    public class JetMetadataParameterLite : IMetadataParameterLite
    {
        private readonly IMetadataClassType myOwnerType;

        public JetMetadataParameterLite(IMetadataParameter parameter, int index, IMetadataClassType ownerType)
        {
            myOwnerType = ownerType;
            Index = index;
            Parameter = parameter;
        }

        public IMetadataParameter Parameter { get; }
        public string Name => Parameter.Name;

        public int Index { get; }

        /// <summary>
        /// The owner's generic arguments are put in the parameter type; the method's own are not.
        /// </summary>
        public IMetadataTypeLite Type => MetadataTypeUtil.SubstituteGenericArguments(Parameter.Type, myOwnerType).ToLite();
    }
}
