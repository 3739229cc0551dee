// Replacement for JetBrains.Metadata's IMetadataAssemblyInternals: an assembly's metadata by token.
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssemblyInternals
  {
    /// <summary>
    /// A TypeDef, TypeRef or TypeSpec token; null when the type can't be read or resolved.
    /// </summary>
    [CanBeNull]
    IMetadataType GetTypeFromToken(MetadataToken token);

    /// <summary>
    /// A MethodDef, MemberRef or MethodSpec token; null when the method can't be resolved.
    /// </summary>
    [CanBeNull]
    MethodSpecification GetMethodFromToken(MetadataToken token);

    /// <summary>
    /// As above; type parameters in the token's signature are read against the context.
    /// </summary>
    [CanBeNull]
    MethodSpecification GetMethodFromToken(MetadataToken token, [CanBeNull] TypeDecodeContext context);
  }
}
