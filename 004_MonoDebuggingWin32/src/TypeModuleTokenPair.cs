/*
 * A value-equal record pairing a type metadata token with an AssemblyId.
 */
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Win32;

public record TypeModuleTokenPair(
        MetadataToken TypeToken, 
        AssemblyId ModuleToken
    );
