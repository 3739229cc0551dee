// Replacement for JetBrains.Metadata's NullType: the type that stands for no (or an unresolved) type.
namespace JetBrains.Metadata.Reader.API
{
  public sealed class NullType : IMetadataType
  {
    public static readonly NullType Instance = new NullType();

    private NullType()
    {
    }

    public string FullName => "<null>";
    public string AssemblyQualifiedName => FullName;
    public bool IsResolved => false;
    public override string ToString() => FullName;
  }
}
