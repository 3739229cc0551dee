using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.ManagedSymbols;

namespace Mono.Debugging.Soft.SoftDebuggerManagedSymbols
{
  /// <summary>
  /// A location of the running program's method as a sequence point.
  /// </summary>
  public class SoftDebuggerManagedSequencePoint : IManagedSequencePoint
  {
    /// <summary>
    /// The line the symbols give to code that belongs to no line.
    /// </summary>
    private const int HiddenLine = 0xfeefee;

    public SoftDebuggerManagedSequencePoint([NotNull] Location location, [NotNull] IManagedSymbolDocument document)
    {
      StartLine = location.LineNumber;
      EndLine = location.EndLineNumber;
      StartColumn = location.ColumnNumber;
      EndColumn = location.EndColumnNumber;
      Offset = location.ILOffset;
      Document = document;
    }

    public int StartLine { get; }

    public int EndLine { get; }

    public int StartColumn { get; }

    public int EndColumn { get; }

    public int Offset { get; }

    public bool IsHidden => StartLine == HiddenLine;

    public IManagedSymbolDocument Document { get; }
  }
}
