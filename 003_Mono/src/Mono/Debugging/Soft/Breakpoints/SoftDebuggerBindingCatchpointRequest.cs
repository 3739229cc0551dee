using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// A catchpoint bound to an exception type of the running program.
  /// </summary>
  public class SoftDebuggerBindingCatchpointRequest : BindingBreakEvent
  {
    public SoftDebuggerBindingCatchpointRequest([NotNull] ExceptionEventRequest request, [NotNull] TypeMirror type)
    {
      Request = request;
      Type = type;
    }

    [NotNull]
    public ExceptionEventRequest Request { get; }

    [NotNull]
    public TypeMirror Type { get; }
  }
}
