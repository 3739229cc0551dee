// Stand-in for JetBrains.Metadata's DebugDataOrigin: where debug data came from.
namespace JetBrains.Metadata.Debug
{
  public enum DebugDataOrigin
  {
    None,
    SourceFile
  }
}
