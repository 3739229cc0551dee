/*
 * Async callback returning debug data for a type token within an assembly.
 */
using System.Threading.Tasks;
using JetBrains.Metadata.Debug;

namespace Mono.Debugging.Client
{
  public delegate Task<DebugData> TypeDebugInfoProviderHandler(string assemblyFullPath, uint typeToken);
}
