/*
 * Holds what one soft-debugger step needs: thread, step size, method token, symbols, IL offset,
 * sequence-point range and thread id. CreateStepContext fills these from the thread's top frame
 * through SoftStepperUtils.GetStepProperties and resolves the debugger thread to get its id.
 */
using Mono.Debugging.Client.ManagedSymbols;
using JetBrains.Annotations;
using Mono.Debugging.Client.Steppers;
using Mono.Debugging.Soft.Utils;
using Mono.Debugger.Soft;

namespace Mono.Debugging.Soft.Steppers
{
  public class SoftStepContext : StepContext<ThreadMirror>
  {
    /// <summary>
    /// Skips static constructors and methods marked DebuggerHidden or DebuggerStepThrough;
    /// StepFilter always returns this value.
    /// </summary>
    private const StepFilter DefaultStepFilter =
      StepFilter.StaticCtor | StepFilter.DebuggerHidden | StepFilter.DebuggerStepThrough;

    public StepSize Size { get; }

    public StepFilter StepFilter => DefaultStepFilter;

    public SoftStepContext([NotNull] ThreadMirror threadMirror, StepSize size, uint methodToken,
      IManagedSymbolMethod managedSymbolMethod,
      uint ilOffset, SequencePointRange? sequencePointRange,
      long threadId)
      : base(threadMirror, methodToken, managedSymbolMethod, sequencePointRange, ilOffset, threadId)
    {
      Size = size;
    }

    public static SoftStepContext CreateStepContext([NotNull] ThreadMirror threadMirror, StepSize size, SoftDebuggerSession session)
    {
      // Throws InvalidOperationException when the thread has no frames.
      var (ilOffset, methodToken, methodSymbols, sequencePointRange) = SoftStepperUtils.GetStepProperties(threadMirror, session);
      var thread = ThreadMirrorUtil.GetDebuggerThread(threadMirror, session);
      var threadId = thread.Id;
      return new SoftStepContext(threadMirror, size, methodToken, methodSymbols, ilOffset, sequencePointRange, threadId);
    }
  }
}
