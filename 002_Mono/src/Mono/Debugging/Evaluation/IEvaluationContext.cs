/*
 * Gives evaluation its stack frame, which is annotated never null, and its settable evaluation
 * options.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Evaluation
{
  public interface IEvaluationContext
  {
    [NotNull]
    IStackFrame StackFrame { get; }

    IEvaluationOptions Options { get; set; }
  }
}
