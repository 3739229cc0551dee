using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// A line breakpoint bound in a method of the running program, at an IL offset.
  /// </summary>
  public class SoftDebuggerBindingBreakpointRequest : BindingBreakEvent
  {
    public SoftDebuggerBindingBreakpointRequest([NotNull] BreakpointEventRequest request, [NotNull] MethodMirror method, long offset)
    {
      Request = request;
      Method = method;
      Offset = offset;
    }

    [NotNull]
    public BreakpointEventRequest Request { get; }

    [NotNull]
    public MethodMirror Method { get; }

    public long Offset { get; }
  }
}
