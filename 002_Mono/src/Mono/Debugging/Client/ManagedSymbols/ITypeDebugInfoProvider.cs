using System.Threading.Tasks;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;

namespace Mono.Debugging.Client.ManagedSymbols
{
  /// <summary>
  /// The IDE's debug data for what the module's own symbols lack, such as decompiled or external
  /// sources. The host hands it to the session's container; each task ends with null when the IDE
  /// has nothing.
  /// </summary>
  public interface ITypeDebugInfoProvider
  {
    [NotNull]
    Task<ExtendedDebugData> GetTypeDebugInfoFromToken([NotNull] FileSystemPath modulePath, uint token);

    [NotNull]
    Task<ExtendedDebugData> GetTypeDebugInfoFromDocument([NotNull] IUserDebugPath userPath);
  }
}
