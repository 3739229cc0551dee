using Debugger.Common.PathResolution;
using JetBrains.Annotations;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Stops the program at a line of a source file.
  /// </summary>
  public class LineBreakpoint : BreakEvent
  {
    public LineBreakpoint([NotNull] IUserDebugPath fileName, int line, int column)
    {
      FileName = fileName;
      Line = line;
      Column = column;
    }

    [NotNull]
    public IUserDebugPath FileName { get; }

    public int Line { get; }

    public int Column { get; }
  }
}
