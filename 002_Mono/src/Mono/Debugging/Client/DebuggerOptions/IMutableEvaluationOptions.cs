namespace Mono.Debugging.Client.DebuggerOptions
{
  /// <summary>
  /// A changeable copy of evaluation options.
  /// </summary>
  public interface IMutableEvaluationOptions
  {
    bool AllowTargetInvoke { get; set; }

    IEvaluationOptions ToEvaluationOptions();
  }
}
