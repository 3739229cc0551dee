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
        public JetMetadataParameterLite(IMetadataParameter parameter, int index)
        {
            Index = index;
            Parameter = parameter;
        }

        public IMetadataParameter Parameter { get; }
        public string Name => Parameter.Name;

        public int Index { get; }

        /// <summary>
        /// The parameter type is wrapped without substituting owner or method generic arguments.
        /// </summary>
        public IMetadataTypeLite Type => Parameter.Type.ToLite();
    }
}
