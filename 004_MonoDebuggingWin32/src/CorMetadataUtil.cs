using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// The metadata of functions and frames, read from their module's file.
  /// </summary>
  public static class CorMetadataUtil
  {
    /// <summary>
    /// Null when the module's metadata can't be read or the token names no method.
    /// </summary>
    [CanBeNull]
    public static MethodSpecification GetMethodInfo([NotNull] this ICorDebugFunction function, [NotNull] CorDebuggerSession session)
    {
      var metadata = session.AppDomainsManager.GetOrCreateModuleInfo(function.GetModule()).Metadata;
      return metadata?.MetadataAssembly.Internals.GetMethodFromToken(new MetadataToken(function.GetToken()));
    }

    [CanBeNull]
    public static IMetadataMethod GetMetadataMethod([NotNull] CorDebuggerSession session, [NotNull] ICorFrame frame)
    {
      var function = frame.GetFunctionSafe();
      return function == null ? null : GetMethodInfo(function, session)?.Method;
    }
  }
}
