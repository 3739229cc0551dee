using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Soft.SoftDebuggerManagedSymbols
{
  /// <summary>
  /// A method as the running program knows it: its token and its locations in one document, in IL
  /// order. The runtime gives neither scopes nor async data.
  /// </summary>
  public class SoftDebuggerManagedSymbolMethod : IManagedSymbolMethod
  {
    public SoftDebuggerManagedSymbolMethod([NotNull] MethodMirror method, [NotNull] IManagedSymbolDocument document)
    {
      Token = (uint)method.MetadataToken;
      Documents = new[] { document };
      SequencePoints = method.Locations
        .Where(location => location.SourceFile != null && document.URL.Equals(JetBrains.Util.FileSystemPath.TryParse(location.SourceFile)))
        .Select(location => (IManagedSequencePoint)new SoftDebuggerManagedSequencePoint(location, document))
        .OrderBy(point => point.Offset)
        .ToArray();
    }

    public uint Token { get; }

    public uint? KickoffMethod => null;

    public IManagedSymbolDocument[] Documents { get; }

    public IManagedSequencePoint[] SequencePoints { get; }

    /// <summary>
    /// Local scopes serve frame values, which are kept out of the build.
    /// </summary>
    public IManagedLocalScope RootScope => throw new NotSupportedException();

    public StateMachineHoistedLocalScopesData StateMachineHoistedLocalScopes => null;

    public AsyncMethodSteppingInformationData AsyncMethodSteppingInformation => null;
  }
}
