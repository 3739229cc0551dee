using System.Threading.Tasks;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// The IDE's debug data when the host hands in no provider: there is none. A provider the host
  /// hands in is registered after the components and takes its place.
  /// </summary>
  [DebuggerSessionComponent(typeof(ITypeDebugInfoProvider))]
  public class NoTypeDebugInfoProvider : ITypeDebugInfoProvider
  {
    public Task<ExtendedDebugData> GetTypeDebugInfoFromToken(FileSystemPath modulePath, uint token)
    {
      return Task.FromResult<ExtendedDebugData>(null);
    }

    public Task<ExtendedDebugData> GetTypeDebugInfoFromDocument(IUserDebugPath userPath)
    {
      return Task.FromResult<ExtendedDebugData>(null);
    }
  }
}
