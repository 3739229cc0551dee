/*
 * A DFAResult that carries only a completion status: every info collection passed to the base is
 * empty and the last argument is null. Because the constructor is private, instances come only
 * from the static Create factory. The extension method tells whether a status is one of the three
 * Roslyn recompilation failures.
 */
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;

namespace Mono.Debugging.Backend.DFA
{
  public class DFACompletedResult : DFAResult
  {
    public DFACompletionStatus CompletionStatus { get; }

    private DFACompletedResult(DFACompletionStatus completionStatus) : base(
      new DFAGraySpanInfo[0],
      new DFAHintInfo[0],
      new DFAPredictedStatementInfo[0],
      new ExceptionPredictionAbortedInfo[0],
      new DFAProgressInfo[0],
      null) => CompletionStatus = completionStatus;

    public static DFACompletedResult Create(DFACompletionStatus completionStatus) => new DFACompletedResult(completionStatus);
  }

  public static class DFACompletionStatusUtils
  {
    public static bool IsExceptionCausedByRoslynRecompilation(this DFACompletionStatus status) => status is DFACompletionStatus.RoslynRecompilationMemberMismatch
      or DFACompletionStatus.RoslynRecompilationError or DFACompletionStatus.RoslynRecompilationCaseErrorInternal;
  }
}
