// Stand-in for JetBrains.Metadata's IMetadataAssemblyInternals: the raw metadata of an assembly.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssemblyInternals
  {
  }
}
