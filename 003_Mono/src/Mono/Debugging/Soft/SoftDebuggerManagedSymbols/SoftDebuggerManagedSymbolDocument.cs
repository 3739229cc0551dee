using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Soft.SoftDebuggerManagedSymbols
{
  /// <summary>
  /// A source document as the running program knows it: its methods with the runtime's locations
  /// in it. The runtime gives the document's hash without its algorithm.
  /// </summary>
  public class SoftDebuggerManagedSymbolDocument : IManagedSymbolDocument
  {
    public SoftDebuggerManagedSymbolDocument([NotNull] string symbolUrl, [CanBeNull] byte[] hash,
      [NotNull] MethodMirror[] methods, [NotNull] SoftDebuggerSession session)
    {
      URL = FileSystemPath.TryParse(symbolUrl);
      Checksum = hash;
      Methods = methods.Select(method => (IManagedSymbolMethod)new SoftDebuggerManagedSymbolMethod(method, this)).ToArray();
    }

    public DebugDataOrigin Origin => DebugDataOrigin.NONE;

    public FileSystemPath URL { get; }

    public IManagedSymbolMethod[] Methods { get; }

    public byte[] Checksum { get; }

    public Guid CheckSumAlgorithmId => Guid.Empty;

    public Guid? LanguageId => null;
  }
}
