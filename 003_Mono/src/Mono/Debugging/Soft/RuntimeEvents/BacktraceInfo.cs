using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>
  /// The call stack of the thread of a break event, its top frame and the IL offset there (-1 without a top frame).
  /// </summary>
  public class BacktraceInfo
  {
    public BacktraceInfo([NotNull] ICallStack callStack, [CanBeNull] IStackFrame<StackFrame> topFrame, long currentAddress)
    {
      CallStack = callStack;
      TopFrame = topFrame;
      CurrentAddress = currentAddress;
    }

    [NotNull]
    public ICallStack CallStack { get; }

    [CanBeNull]
    public IStackFrame<StackFrame> TopFrame { get; }

    public long CurrentAddress { get; }
  }
}
