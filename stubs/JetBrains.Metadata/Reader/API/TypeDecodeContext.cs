// Replacement for JetBrains.Metadata's TypeDecodeContext: the method whose type parameters (!0, !!0)
// the signatures read from its body refer to.
using JetBrains.Annotations;

namespace JetBrains.Metadata.Reader.API
{
  public class TypeDecodeContext
  {
    private TypeDecodeContext([NotNull] IMetadataMethod method)
    {
      Method = method;
    }

    [NotNull]
    public IMetadataMethod Method { get; }

    [NotNull]
    public static TypeDecodeContext CreateContextFromMethod([NotNull] IMetadataMethod method) => new TypeDecodeContext(method);
  }
}
