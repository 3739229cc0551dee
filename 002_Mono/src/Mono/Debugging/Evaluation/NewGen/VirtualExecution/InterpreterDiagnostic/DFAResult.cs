using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// What a data-flow analysis found: the spans it greyed out, its hints, predicted statements,
  /// aborted exception predictions and progress, and the exception that stopped it, if any.
  /// </summary>
  public class DFAResult
  {
    protected DFAResult(
      [NotNull] IReadOnlyList<DFAGraySpanInfo> graySpans,
      [NotNull] IReadOnlyList<DFAHintInfo> hints,
      [NotNull] IReadOnlyList<DFAPredictedStatementInfo> predictedStatements,
      [NotNull] IReadOnlyList<ExceptionPredictionAbortedInfo> abortedExceptionPredictions,
      [NotNull] IReadOnlyList<DFAProgressInfo> progress,
      [CanBeNull] Exception exception)
    {
      GraySpans = graySpans;
      Hints = hints;
      PredictedStatements = predictedStatements;
      AbortedExceptionPredictions = abortedExceptionPredictions;
      Progress = progress;
      Exception = exception;
    }

    public IReadOnlyList<DFAGraySpanInfo> GraySpans { get; }
    public IReadOnlyList<DFAHintInfo> Hints { get; }
    public IReadOnlyList<DFAPredictedStatementInfo> PredictedStatements { get; }
    public IReadOnlyList<ExceptionPredictionAbortedInfo> AbortedExceptionPredictions { get; }
    public IReadOnlyList<DFAProgressInfo> Progress { get; }
    [CanBeNull] public Exception Exception { get; }
  }
}
