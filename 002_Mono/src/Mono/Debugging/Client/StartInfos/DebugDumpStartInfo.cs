/*
 * Carries a single immutable dump location given at construction.
 */
namespace Mono.Debugging.Client.StartInfos
{
  public class DebugDumpStartInfo
  {
    public DebugDumpStartInfo(string dumpLocation)
    {
      DumpLocation = dumpLocation;
    }

    public string DumpLocation { get; }
  }
}
