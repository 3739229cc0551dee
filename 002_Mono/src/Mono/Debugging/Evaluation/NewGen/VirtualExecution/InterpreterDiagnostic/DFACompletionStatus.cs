namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// How a data-flow analysis ended.
  /// </summary>
  public enum DFACompletionStatus
  {
    Completed,
    RoslynRecompilationMemberMismatch,
    RoslynRecompilationError,
    RoslynRecompilationCaseErrorInternal
  }
}
