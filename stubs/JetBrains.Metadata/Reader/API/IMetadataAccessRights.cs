// Replacement for JetBrains.Metadata's access flags of a field or method.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAccessRights
  {
    bool IsPrivate { get; }
    bool IsPublic { get; }
    bool IsFamily { get; }
    bool IsFamilyAndAssembly { get; }
    bool IsFamilyOrAssembly { get; }
    bool IsAssembly { get; }
    bool IsStatic { get; }
  }
}
