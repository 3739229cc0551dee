namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// One entry of a data-flow analysis result; the analysis that fills it is not part of this build.
  /// </summary>
  public class DFAGraySpanInfo
  {
  }
}
