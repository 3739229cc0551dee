using System.Collections.Concurrent;
using JetBrains.Annotations;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>
  /// An evaluation in progress in the debugged process.
  /// </summary>
  public class EvaluationInfo
  {
    public EvaluationInfo([NotNull] string description)
    {
      Description = description;
    }

    [NotNull]
    public string Description { get; }

    /// <summary>
    /// Native breakpoints taken away while the evaluation runs, to be set again when it ends.
    /// </summary>
    [NotNull]
    public BlockingCollection<ulong> DisabledNativeBreakpoints { get; } = new BlockingCollection<ulong>();
  }
}
